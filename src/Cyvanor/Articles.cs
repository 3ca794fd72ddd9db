namespace Cyvanor {
  /// <summary>
  /// A labelled block: a page of a sheet, or a group of blocks.
  /// </summary>
  public class ArticleBlock : Unit {
    public string Label { get; set; }
  }

  /// <summary>
  /// One step of playback, linked to the next piece of its sheet.
  /// </summary>
  public class ArticlePiece : ArticleBlock {
    ArticlePiece _Next;

    public ArticlePiece GetNext() {
      return _Next;
    }

    public void SetNext(ArticlePiece next) {
      _Next = next;
    }
  }

  public class ArticleText : Unit {
    public string Speaker { get; set; }
    public string Message { get; set; }

    public ArticleText Clone() {
      return (ArticleText)CloneFields();
    }
  }

  /// <summary>
  /// An image; its ActFix children place it, and Name is its resource's name.
  /// </summary>
  public class ArticleImage : Unit {
    public string Name { get; set; }

    public ArticleImage Clone() {
      return (ArticleImage)CloneFields();
    }
  }

  /// <summary>
  /// A sound; an ActFar child other than NONE plays it on the sub channel.
  /// </summary>
  public class ArticleSound : Unit {
    public string Name { get; set; }
  }

  public class ArticleCamera : Unit { }

  public class ArticleMovie : Unit {
    public string Name { get; set; }
  }

  /// <summary>
  /// A choice to make; its units are ArticleChoices.
  /// </summary>
  public class ArticleSelector : Unit { }

  public class ArticleChoice : Unit {
    public string Text { get; set; }
    public int ToSheet { get; set; }
    public string ToLabel { get; set; }
    /// <summary>
    /// Where the END jump of the chosen sheet leads, when above 0.
    /// </summary>
    public int ToNextSheet { get; set; }
  }
}
