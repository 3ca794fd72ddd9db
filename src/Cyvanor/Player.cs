/*
 * Steps through a loaded story one piece at a time and exposes what should be shown: text, an
 * image per depth slot, two sound channels, camera, movie and a pending selector. JumpToLabel
 * seeks a sheet, rewrites name tokens in it, links its pieces into a chain and plays the target
 * piece. Next moves an index along the history of visited pieces and pulls the next linked piece,
 * or the next sheet, when the index runs past the end. Back replays earlier entries. RetrieveBlock
 * is the shared step that copies a piece's units, and those of its parent block, into the Current
 * properties. SetConfig must come before Load, because name replacement reads the config.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Melvemex;

namespace Cyvanor {
  /// <summary>
  /// ファイル本体クラス
  /// </summary>
  public class Player {
    VStory4 _Story;
    GameConfig _Config;

    public enum StatusType {
      None,
      Playing,
      Finished,
      Error
    }

    public StatusType Status { get; private set; }
    /// <summary>
    /// Rebuilt on each read: one "speaker, newline, message" string per visited piece whose found
    /// text has a non-empty message.
    /// </summary>
    public List<string> History {
      get {
        var result = new List<string>();
        foreach(var i in _HistoryUnits) {
          var pText = i.Search<ArticleText>();
          if(pText != null) {
            if(!string.IsNullOrEmpty(pText.Message))
              result.Add(pText.Speaker + System.Environment.NewLine + pText.Message);
          }
        }
        return result;
      }
    }
    /// <summary>
    /// Keyed by sheet number as a string; the value is the 1-based choice number, and only the
    /// first choice made on a sheet is kept.
    /// </summary>
    public Dictionary<string, object> Choiced { get; private set; }

    /// <summary>
    /// Every piece reached, in order and across sheets; _HistoryUnitIndex points at the one on
    /// screen.
    /// </summary>
    List<ArticlePiece> _HistoryUnits = new List<ArticlePiece>();
    int _HistoryUnitIndex;

    public bool NeedToClean { get; private set; }
    public ArticleSelector CurrentSelector { get; private set; }
    public ArticleText     CurrentText { get; private set; }
    public ArticleImage [] CurrentImages { get; private set; }
    public ArticleImage    ParticlesImage { get; private set; }
    public ArticleSound    BgmMainSound { get; private set; }
    public ArticleSound    BgmSubSound { get; private set; }
    public ArticleCamera   CurrentCamera { get; private set; }
    public ArticleMovie    CurrentMovie { get; private set; }

    Sheet               CurrentSheet;
    /// <summary>
    /// Last piece pulled into history, and the cursor that GetNext advances from.
    /// </summary>
    ArticlePiece        _HeadPointer;

    // Option
    public ActJump EndJump { get; private set; }

    /// <summary>
    /// 現在の位置を表す文字列
    /// </summary>
    public string CurrentPointerString {
      get {
        // Example: sheet 3, head label "a", index 4 of 7 entries gives "3.a[4/7]".
        return (CurrentSheet == null ? "0" : CurrentSheet.Number.ToString()) + "." +
          (_HeadPointer == null ? "NULL" : _HeadPointer.Label) +
          "[" + _HistoryUnitIndex + "/" + _HistoryUnits.Count + "]";
      }
    }

    /*
     * 
     * Operations
     * 
     */ 

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    public Player() {
      // One slot per FarType value, indexed by the enum's integer value in RetrieveBlock.
      CurrentImages = new ArticleImage[Enum.GetValues(typeof(FarType)).Length];
      Status        = StatusType.None;
      Choiced       = new Dictionary<string, object>();
    }

    /// <summary>
    /// 情報をセットする。
    /// </summary>
    public void SetConfig(GameConfig config) {
      _Config = config;
    }

    /// <summary>
    /// ロード
    /// </summary>
    public bool Load(VStory4 story) {
      _Story = story;

      Choiced.Clear();
      // JumpToSheet(1) sets up the sheet and its first piece; false means sheet 1 is missing or
      // holds no piece.
      JumpToSheet(1);

      if(_HeadPointer == null)
        return false;

      return true;
    }

    /// <summary>
    /// 表示中のものを削除する
    /// </summary>
    public void ClearUnits() {
      // Empties everything the view draws, so the next RetrieveBlock starts from nothing; Status,
      // history and EndJump are kept.
      CurrentSelector = null;
      for(var i = 0; i < CurrentImages.Length; i++)
        CurrentImages[i] = null;
      ParticlesImage  = null;
      BgmMainSound    = null;
      BgmSubSound     = null;
      CurrentCamera   = null;
      CurrentText     = null;
      CurrentMovie    = null;
    }

    /// <summary>
    /// 次の処理へすすめる
    /// </summary>
    public bool Next() {
      try {
        // A pending selector blocks stepping until SelectChoice releases it.
        if(CurrentSelector != null)
          return false;

        // A lost sheet or head counts as not playing.
        if(CurrentSheet == null || _HeadPointer == null)
          Status = StatusType.None;

        if(Status == StatusType.None ||
          Status == StatusType.Finished)
          return false;

        // Reset at each step. SeekSheet and Back set it and ClearUnits leaves it, so the view sees it.
        NeedToClean = false;
        // The index moves first, and a new piece is pulled only when it passes the end, so entries
        // left behind by Back are replayed from history.
        _HistoryUnitIndex++;
        if(_HistoryUnits.Count <= _HistoryUnitIndex)
          PullNextPiece();

        // When PullNextPiece moved to a new sheet, SeekLabel has already added that sheet's first
        // piece and pointed the index at it, so this check fails only when nothing was added.
        if(_HistoryUnits.Count <= _HistoryUnitIndex)
          return false;

        ClearUnits();

        // Only the last history entry counts as new; earlier entries are replays, which never fire
        // jumps.
        var playtype = PlayType.ForwardNew;
        if(_HistoryUnitIndex < _HistoryUnits.Count - 1)
          playtype = PlayType.ForwardPlayed;

        var unit = _HistoryUnits[_HistoryUnitIndex];
        // The parent block goes first, so units of the piece itself override values set by its
        // block.
        RetrieveBlock(unit.GetParent() as ArticleBlock, playtype);
        RetrieveBlock(unit, playtype);

        return true;
      }
      catch(Exception e) {
        Log.Singleton().Error = "Player.Next(): " + e.Message + " pointer=" + CurrentPointerString + "@ " + e.StackTrace;
        Status = StatusType.Error;
        return false;
      }
    }

    /// <summary>
    /// 前の処理へ戻る
    /// </summary>
    public bool Back() {
      try {
        if(CurrentSelector != null)
          return false;

        if(CurrentSheet == null || _HeadPointer == null)
          Status = StatusType.None;

        if(Status == StatusType.None ||
          Status == StatusType.Finished)
          return false;

        // 戻る
        var backIdx = _HistoryUnitIndex - 1;
        // There is nothing before the first history entry.
        if(backIdx < 0)
          return false;

        var unit = _HistoryUnits[backIdx];

        // 選択肢を触っていた場合は戻れない
        if(unit.Search<ArticleSelector>() != null)
          return false;

        // Tells the view to redraw from scratch, since state is rebuilt rather than advanced.
        NeedToClean = true;
        ClearUnits();

        // BackwardPlayed/ForwardPlayedは意味が概ね同じなので良いが、完全に戻る様な処理が必要な場合は編集のこと
        RetrieveBlock(unit.GetParent() as ArticleBlock, PlayType.BackwardPlayed);
        RetrieveBlock(unit, PlayType.BackwardPlayed);

        // The index changes only after both replays succeeded; an exception leaves it where it
        // was.
        _HistoryUnitIndex = backIdx;

        return true;
      }
      catch(Exception e) {
        Log.Singleton().Error = "Player.Back(): " + e.Message + "@ " + e.StackTrace;
        return false;
      }
    }

    /// <summary>
    /// 次のパイプを引っ張る
    /// </summary>
    private void PullNextPiece() {
      // Walks the chain built by PreparePieceFlow; at the end of the chain the next sheet is
      // sought, and SeekLabel adds its first piece to history.
      _HeadPointer = _HeadPointer.GetNext();
      if(_HeadPointer == null) {
        JumpToSheet(CurrentSheet.Number + 1);
        return;
      }

      _HistoryUnits.Add(_HeadPointer);
    }

    enum PlayType {
      ForwardNew,
      BackwardPlayed,
      ForwardPlayed
    }

    /// <summary>
    /// 実際にブロックを動作させる
    /// </summary>
    private void RetrieveBlock(ArticleBlock block, PlayType play) {
      // A parent that is not a block gives null through the cast, and nothing is applied.
      if(block == null)
        return;

      // blockが対応
      foreach(var u in block.Units) {
        // バックプレイのデータの場合は、最初から戻した状態のものを保持する
        if(play == PlayType.BackwardPlayed) {
          // 対応
          if(u is ArticleText) {
            var ctext    = u as ArticleText;
            CurrentText  = ctext.Clone();
          }
          // 対応
          else if(u is ArticleImage) {
            var image = u as ArticleImage;

            foreach(var artu in image.Units) {
              if(artu is ActFix) {
                // An image with several ActFix units fills one slot per ActFix, each with a clone
                // of the image to which that ActFix is added.
                var art = image.Clone();
                art.UnitsAdd(((ActFix)artu).Clone());
                CurrentImages[(int)((ActFix)artu).Far] = art;
              }
            }
          }
        }
        // 前送りの場合は順派で代入する
        else if(play == PlayType.ForwardNew || play == PlayType.ForwardPlayed) {
          // 対応
          if(u is ArticleText) {
            CurrentText = u as ArticleText;
          }
          // 対応
          else if(u is ArticleImage) {
            var image = u as ArticleImage;

            foreach(var artu in image.Units) {
              // The ActFix's Far picks the slot, so an image without an ActFix occupies no slot.
              if(artu is ActFix)
                CurrentImages[(int)((ActFix)artu).Far] = image;
              if(artu is ActParticles)
                ParticlesImage = image;
            }
          }
          else if(u is ArticleSound) {
            var sound = u as ArticleSound;
            var far = sound.Search<ActFar>();
            // A sound with a Far other than NONE goes to the sub channel; all other sounds replace
            // the main one.
            if(far != null && far.Far != FarType.NONE)
              BgmSubSound = sound;
            else
              BgmMainSound = sound;
          }
          else if(u is ArticleCamera) {
            CurrentCamera = u as ArticleCamera;
          }
          else if(u is ArticleMovie) {
            CurrentMovie = u as ArticleMovie;
          }

          // 選択肢は前送りの時に対応する
          if(u is ArticleSelector) {
            CurrentSelector = u as ArticleSelector;
          }
          // 選択肢の意味合いを持っている性質上、書き換えは新規を除き異なる生成をする
          else if(u is ActJump && play == PlayType.ForwardNew) {
            var jump = u as ActJump;
            if(jump.Switch == SwitchType.END)
              jump.Merge(EndJump);
            JumpToLabel(jump);
          }
        }
      }
    }

    /// <summary>
    /// 参照先を設定する
    /// </summary>
    private void PreparePieceFlow() {
      // prepare flow
      ArticlePiece top = null;
      // Links the pieces of the current sheet into one chain in document order, page by page,
      // using only block pages and their direct piece children. Example: pages [a, b] and [c] give
      // a→b→c.
      foreach(var page in CurrentSheet.Units) {
        if(page as ArticleBlock == null)
          continue;
        foreach(var block in page.Units) {
          if(block as ArticlePiece == null)
            continue;

          if(top != null)
            top.SetNext(block as ArticlePiece);
          top = block as ArticlePiece;
        }
      }
    }

    /// <summary>
    /// ナンバーでシーケンスを移動する
    /// </summary>
    private void SeekSheet(int number) {
      // Set before the lookup, so the view clears both on a new sheet and at the end of the story.
      NeedToClean = true;
      // An unknown sheet number ends the story: Finished, with no sheet and no head.
      if(!_Story.Sheets.ContainsKey(number)) {
        CurrentSheet = null;
        _HeadPointer = null;
        Status = StatusType.Finished;
        return;
      }
      CurrentSheet = _Story.Sheets[number];

      // StyduModeなどでの影響がないように書き換える
      foreach(var i in CurrentSheet.Units)
        ReplaceUnitNames(i);

      PreparePieceFlow();

      // シートで終わった時に、どのルートに行くかを構築しておく
      var jump = new ActJump();
      // Default end route: the next sheet from its first piece. SelectChoice can redirect it
      // through ToNextSheet.
      jump.ToSheet  = number + 1;
      jump.ToLabel  = null;
      EndJump = jump;

      Status = StatusType.Playing;
    }

    /// <summary>
    /// ラベルでシーケンスを移動する
    /// </summary>
    private void SeekLabel(string label) {
      // A null label gives the first piece of the sheet; a label that is not found leaves the head
      // null and history untouched.
      _HeadPointer = SearchLabel(CurrentSheet, label);
      if(_HeadPointer == null)
        return;

      // History grows across sheets, and the index moves to the new last entry. It is added
      // before the replay, as a jump in the piece moves the head on.
      _HistoryUnits.Add(_HeadPointer);
      _HistoryUnitIndex = _HistoryUnits.Count - 1;
      ClearUnits();
      RetrieveBlock(_HeadPointer.GetParent() as ArticleBlock, PlayType.ForwardNew);
      RetrieveBlock(_HeadPointer, PlayType.ForwardNew);
    }

    /// <summary>
    /// 処理を終了する
    /// </summary>
    public void Destory() {
      _Story             = null;
      CurrentSheet       = null;
      _HeadPointer       = null;
      Status             = StatusType.None;
      _HistoryUnits.Clear();
      _HistoryUnitIndex  = 0;

      ClearUnits();
    }

    /// <summary>
    /// 名前を置き換える。
    /// 1度確認した名前を置き換えしないために、メモリへインスタンスとして改変保持しておく
    /// </summary>
    private void ReplaceUnitNames(Unit unit) {
      var text = unit as ArticleText;
      if(text != null) {
        text.Speaker = ReplaceNames(text.Speaker);
        text.Message = ReplaceNames(text.Message);
      }
      
      var choice = unit as ArticleChoice;
      if(choice != null) {
        choice.Text = ReplaceNames(choice.Text);
      }

      foreach(var child in unit.Units) {
        ReplaceUnitNames(child);
      }
    }

    /// <summary>
    /// 名前を置き換えする。
    /// </summary>
    private string ReplaceNames(string text) {
      // Example with SpeakerNames ["Hero", "Guide"]: "[0]: hi [1]" becomes "Hero: hi Guide"; the
      // user name tokens come from the config.
      var builder = new System.Text.StringBuilder(text);

      // ぶどう虫の色変えを消去
      builder.Replace("[31]", string.Empty);

      for (var i = 0; i < _Story.SpeakerNames.Count; i++) {
        builder.Replace("[" + i + "]", _Story.SpeakerNames[i] + string.Empty);
      }

      builder.Replace("[USER_FIRST_NAME]", _Config.UserFirstName);
      builder.Replace("[USER_LAST_NAME]", _Config.UserLastName);

      return builder.ToString();
    }

    /// <summary>
    /// 選択肢を選んだ時の処理
    /// </summary>
    public void SelectChoice(int number) {
			if(CurrentSelector == null)
				return;

      try {
			  // 選ばれた選択肢の参照を取得して、ジャンプの情報を作る
			  var choice = CurrentSelector.Units[number] as ArticleChoice;

        // 選択の保持
        var key = CurrentSheet.Number.ToString();
        if(!Choiced.ContainsKey(key))
          Choiced.Add(key, (number + 1).ToString());

			  var jump  = new ActJump();
			  jump.ToSheet = choice.ToSheet;
			  jump.ToLabel = choice.ToLabel;

			  // Released before the jump, so a selector in the target piece stays pending.
			  CurrentSelector = null;
			  JumpToLabel(jump);
      
        // 指定されたらNextへ飛ばす
        if(0 < choice.ToNextSheet)
          EndJump.ToSheet = choice.ToNextSheet;
      }
      catch(Exception e) {
        Log.Singleton().Error = "Player.SelectChoice(): " + e.Message + "@ " + e.StackTrace;
        Status = StatusType.Error;
        CurrentSheet = null;
			  ///引用ポインタを開放する
			  CurrentSelector = null;
			}
    }

    /// <summary>
    /// 行ジャンプをする
    /// </summary>
    public void JumpToSheet(int number) {
      var jump = new ActJump();
      jump.ToSheet = number;
      jump.ToLabel = null;

      JumpToLabel(jump);
    }

    /// <summary>
    /// 引数で指定された場所へ移動する
    /// </summary>
    public void JumpToLabel(ActJump jump) {
      try {
        Log.Singleton().Info = "Player.JumpToLabel(): " + jump.ToSheet + "." + jump.ToLabel;

        // A sheet is sought when none is current, or when the jump names a positive sheet number
        // other than the current one; ToSheet 0 only seeks the label in this sheet.
        if(CurrentSheet == null || 
          (0 < jump.ToSheet && CurrentSheet.Number != jump.ToSheet)) {
          SeekSheet(jump.ToSheet);
        }

        // SeekSheet found no sheet, so the story has finished.
        if(CurrentSheet == null)
          return;
      
        SeekLabel(jump.ToLabel);
      }
      catch(Exception e) {
        Log.Singleton().Error = "Player.JumpToLabel(): " + e.Message + "@ " + e.StackTrace;
        Status = StatusType.Error;
        CurrentSheet = null;
        _HeadPointer = null;
      }
    }

    /// <summary>
    /// クローズSheet領域から、クローズBlock領域ラベル名を含むを検索し、先頭を返す
    /// </summary>
    private ArticlePiece SearchLabel(Unit unit, string label) {
      // Searches depth-first. A piece matches by its label, or matches any label when label is
      // null. A non-piece block whose label matches is searched with a null label, so its first
      // piece is returned; e.g. block "ch2" holding pieces x and y gives x.
      foreach(var u in unit.Units) {
        var block = u as ArticleBlock;
        if(block == null)
          continue;
          
        if(block is ArticlePiece) {
          var piece = block as ArticlePiece;
          if(label == null || label == piece.Label)
            return piece;
        }
        else {
          // Lambdaを使うと動的変数になるらしいので、テンポラリで対処
          var b = label;
          if(label == block.Label)
            b = null;
        
          var result = SearchLabel(block, b);
          if(result != null)
            return result;
        }
      }
      return null;
    }
  }
}
