/*
 * Reads a story package from a file path, byte array or stream, and writes one back out. Every
 * TryLoad overload ends in the stream version. It checks the header through PackageReader. A
 * ciphered package is decoded to bytes and loaded again. Otherwise the first entry is parsed as
 * JSON or XML into Story, and each remaining entry is added as a Resource. The save methods write
 * the same layout: a JSON header, the serialized story under its index name, then one entry per
 * resource, and SaveVs4c passes the whole package through CipherLoader before it reaches the file.
 * Errors inside the load and save methods are logged rather than thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Melvemex;
using Util;

namespace Cyvanor {
  /// <summary>
  /// VS4データの読み込みと保存を管理する.
  /// </summary>
  public class Loader {
    /// <summary>
    /// Only TryLoad(Stream) sets this, and only for a JSON or XML header; an unrecognised header
    /// leaves the value from the previous load.
    /// </summary>
    public enum HeaderType {
      NONE,
      JSON,
      XML
    }

    /// <summary>
    /// json形式用のヘッダー.
    /// </summary>
    public const string HEADER_JSON = "VS4J";

    /// <summary>
    /// jsonの名称
    /// </summary>
    public const string INDEX_JSON = "index.json";

    /// <summary>
    /// xml形式用のヘッダー.
    /// </summary>
    public const string HEADER_XML = "VS4X";

    /// <summary>
    /// xmlの名称
    /// </summary>
    public const string INDEX_XML = "index.xml";

    /// <summary>
    /// 抽出されたヘッダー情報
    /// </summary>
    public HeaderType Header { get; private set; }

    /// <summary>
    /// 取得されたストーリー
    /// </summary>
    public VStory4 Story { get; private set; }

    /// <summary>
    /// デフォルトコンストラクタ.
    /// </summary>
    public Loader() { }

    /// <summary>
    /// ストーリーセットコンストラクタ.
    /// </summary>
    public Loader(VStory4 story) {
      // Seeds Story so that SaveVs4j or SaveVs4c can write it without a prior load.
      this.Story = story;
    }

    /// <summary>
    /// ファイルパスで読み込みを実行する.
    /// </summary>
    public VStory4 TryLoad(string path) {
      // Closing in finally covers both the normal return and the logged failure, such as a missing
      // file.
      FileStream stream = null;
      try {
        stream = new FileStream(path, FileMode.Open, FileAccess.Read);
        return TryLoad(stream);
      }
      catch(Exception e) {
        Log.Singleton().Error = e.Message;
        return null;
      }
      finally {
        if(stream != null)
          stream.Close();
      }
    }

    /// <summary>
    /// バイト列で読み込みを実行する.
    /// </summary>
    public VStory4 TryLoad(byte[] bytes) {
      MemoryStream stream = null;
      try {
        stream = new MemoryStream(bytes);
        return TryLoad(stream);
      }
      catch(Exception e) {
        Log.Singleton().Error = e.Message;
        return null;
      }
      finally {
        if(stream != null)
          stream.Close();
      }
    }

    /// <summary>
    /// Streamで読み込みを実行する.
    /// </summary>
    public VStory4 TryLoad(Stream stream) {
      // Cleared first so that a failed load leaves Story null instead of the previous story.
      Story = null;
      PackageReader reader = null;
      try {
        // ストリーム
        reader = new PackageReader(stream);

        // ヘッダを判定する
        reader.CheckHeader();

        // cipherの場合
        if(reader.Header == "VS4C") {
          // A ciphered package wraps a complete inner package: the decoded bytes go back through
          // TryLoad(byte[]), which opens a new reader and checks the inner header itself.
          var cipher = new CipherLoader();
          var bytes  = cipher.Decode(stream);
          return TryLoad(bytes);
        }
        else if(reader.Header == HEADER_XML) {
          Header = HeaderType.XML;
        }
        // v4設定
        else if(reader.Header == HEADER_JSON) {
          Header = HeaderType.JSON;
        }
        else
          return null;

        //読み込み
        string name;
        string content;
        // The first entry after the header is the index text of the story; without it nothing is
        // loaded.
        if(!reader.Take(out name, out content))
          return null;

        if(Header == HeaderType.JSON)
          Story = RetrieveJson(content);
        else if(Header == HeaderType.XML)
          Story = RetrieveXml(content);

        // A parser that rejected the index gives null here, and no resources are read.
        if(Story == null)
          return null;

        // Resources are read only after Story exists, because they are added to Story.Resources.
        RetrieveResources(reader);

        return Story;
      }
      catch(Exception e) {
        Log.Singleton().Error = "Loader.Load(): " + e.Message + "@" + e.StackTrace;
        return null;
      }
      finally {
        if(reader != null)
          reader.Close();
      }
    }

    /// <summary>
    /// 情報からstoryを取得する.
    /// </summary>
    private VStory4 RetrieveJson(string content) {
      var options = MiniJson.Deserialize(content) as Dictionary<string, object>;
      if(options == null)
        return null;

      return VStory4.Parse(options);
    }

    /// <summary>
    /// XML情報を取得する.
    /// </summary>
    private VStory4 RetrieveXml(string content) {
      var adapter = new Adapter();
      if(adapter.LoadXml(content))
        return adapter.Story;

      return null;
    }
    
    /// <summary>
    /// dat形式の読み込みを実行する.
    /// </summary>
    public VStory4 LoadDat(string path) {
      throw new Exception("No implementation !");
    }

    /// <summary>
    /// story + resourcesの状態で保存する
    /// </summary>
    public void SaveVs4j(string path) {
      PackageWriter writer = null;
      try {
        writer = new PackageWriter(File.Open(path, FileMode.Create));
        writer.PushHeader(HEADER_JSON);
        // The story's hash becomes the index entry written right after the header, which is where
        // TryLoad expects it.
        var content = MiniJson.Serialize(Story.ToHash());
        writer.Push(INDEX_JSON, content);

        // Each resource is stored under its Name, which RetrieveResources uses again as the
        // dictionary key when loading.
        foreach(var res in Story.Resources.Values) {
          writer.Push(res.Name, res.Data);
        }
      }
      catch(Exception e) {
        Log.Singleton().Error = e.Message;
      }
      finally {
        if(writer != null)
          writer.Close();
      }
    }

    /// <summary>
    /// story + resourcesの状態で保存する
    /// </summary>
    public void SaveVs4x(string path) {
      throw new Exception("Disable to VS4X");
    }
    
    /// <summary>
    /// ファイルに保存する
    /// </summary>
    public void SaveVs4c(string path) {
      PackageWriter writer = null;
      MemoryStream memory = null;
      FileStream stream = null;
      try {
        // The package is built in memory first, because the cipher takes the complete byte array
        // in one call.
        memory = new MemoryStream();
        writer = new PackageWriter(memory);
        writer.PushHeader(HEADER_JSON);
        var content = MiniJson.Serialize(Story.ToHash());
        writer.Push(INDEX_JSON, content);

        foreach(var res in Story.Resources.Values) {
          writer.Push(res.Name, res.Data);
        }

        // FileMode.Create truncates an existing file; it is opened only after the package has been
        // assembled in memory.
        stream = File.Open(path, FileMode.Create);
        
        var cipher = new CipherLoader();
        cipher.Encode(stream, memory.ToArray());
      }
      catch(Exception e) {
        Log.Singleton().Error = e.Message;
      }
      finally {
        if(memory != null)
          memory.Close();
        if(writer != null)
          writer.Close();
        if(stream != null)
          stream.Close();
      }
    }

    /// <summary>
    /// リソースを抽出する
    /// </summary>
    private void RetrieveResources(PackageReader reader) {
      // Entries are read until PeekChar reports a negative value, meaning no more data.
      while(reader.PeekChar() >= 0) {
        string name;
        byte[] bytes;
        // An entry that cannot be read stops the loop; the story is still returned with the
        // resources read so far.
        if(!reader.Take(out name, out bytes))
          break;

        // nullの場合は無視する
        if(name == null || bytes == null)
          continue;

        // 情報生成
        var res  = new Resource();
        res.Name = name;
        // Example: "bg.png" gives ".png", then "png"; a name without an extension gives an empty
        // Ext.
        res.Ext  = Path.GetExtension(res.Name);
        res.Ext  = res.Ext.Replace(".", string.Empty);
        res.Data = bytes;

        // Add throws on a repeated name, and TryLoad's catch then turns the whole load into null.
        Story.Resources.Add(res.Name, res);
      }
    }
  }
}
