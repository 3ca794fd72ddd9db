/*
 * Holds a story: a title, sheets keyed by number, the speaker names used for name tokens, and
 * resources keyed by name. ToHash and Parse convert the title and sheets to and from the
 * dictionary form stored in the JSON index; Resources and SpeakerNames are not part of that form.
 * GarbageCollectResources keeps only the resources that some image names.
 */
using System;
using System.Collections.Generic;

namespace Cyvanor {
  /// <summary>
  /// VN Storyの情報と要素リストを管理する.
  /// </summary>
  public class VStory4 {
    const string TITLE_KEY  = "title";
    const string SHEETS_KEY = "sheets";

    /// <summary>
    /// このストーリーのタイトル
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// idalがない時のId
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// リソースの保存
    /// </summary>
    public Dictionary<string, Resource> Resources = new Dictionary<string, Resource>();

    /// <summary>
    /// 要素数分の話者の保存
    /// </summary>
    public List<string> SpeakerNames = new List<string>();

    /// <summary>
    /// シートの管理
    /// </summary>
    public Dictionary<int, Sheet> Sheets = new Dictionary<int, Sheet>();

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    public VStory4() { }

    /// <summary>
    /// 液シートを追加する。
    /// </summary>
    public void AddSheet(Sheet s) {
      // Numbers follow the count: 1, 2, 3. If parsed sheets numbered 1 and 3 are present, the new
      // sheet also gets 3, and Add throws.
      s.Number = Sheets.Count + 1;
      Sheets.Add(s.Number, s);
    }

    /// <summary>
    /// JSONに近いDictionary変換する
    /// </summary>
    public Dictionary<string, object> ToHash() {
      try {
        var hash = new Dictionary<string, object>();
        hash.Add(TITLE_KEY, Title);

        var sheet = new List<object>();
        foreach(var child in Sheets.Values) {
          var item = child.ToHash();
          // Sheets whose ToHash returns null are left out of the list.
          if(item != null)
            sheet.Add(item);
        }
        hash.Add(SHEETS_KEY, sheet);

        return hash;
      }
      catch(Exception e) {
        Melvemex.Log.Singleton().Error = e.Message;
        return null;
      }
    }

    /// <summary>
    /// dictionarから値を取得する
    /// </summary>
    public static VStory4 Parse(Dictionary<string, object> d) {
      try {
        var story = new VStory4();

        // Both keys must be present; a null title throws at ToString, and the catch returns null.
        if(!d.ContainsKey(TITLE_KEY) || !d.ContainsKey(SHEETS_KEY))
          return null;

        story.Title = d[TITLE_KEY].ToString();

        // A sheets value that is not a list gives a story with no sheets.
        var sheets = d[SHEETS_KEY] as List<object>;
        if(sheets != null) {
          foreach(var item in sheets) {
            var cur = item as Dictionary<string, object>;
            if(cur == null)
              continue;

            // パース
            var sheet = Sheet.Parse(cur);
            if(sheet != null)
              story.Sheets.Add(sheet.Number, sheet);
          }
        }

        return story;
      }
      catch(Exception e) {
        Melvemex.Log.Singleton().Error = e.Message;
        return null;
      }
    }

    /// <summary>
    /// 未使用のリソースを抹消する
    /// </summary>
    public void GarbageCollectResources() {
      // 使われているのリストを取得
      var used = new List<string>();
      // Names are collected from every ArticleImage at any depth of every sheet.
      foreach(var sheet in Sheets.Values)
        AddImageName(sheet, used);

      // 利用状況に差し替える
      var resources = new Dictionary<string, Resource>();
      foreach(var key in used) {
        Resource res;
        // Names with no resource are skipped, and resources that no image names are dropped when
        // the dictionary is replaced.
        if(!Resources.TryGetValue(key, out res) || res == null)
          continue;

        resources.Add(key, res);
      }
      
      // 差し替え
      Resources = resources;
    }

    /// <summary>
    /// Recurses through all units depth-first, adding each image name once.
    /// </summary>
    private void AddImageName(Unit parent, List<string> used) {
      foreach(var u in parent.Units) {
        var img = u as ArticleImage;
        if(img != null) {
          if(!used.Contains(img.Name))
            used.Add(img.Name);
        }

        // 再帰
        AddImageName(u, used);
      }
    }
  }
}
