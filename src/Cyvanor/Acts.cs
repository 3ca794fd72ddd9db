namespace Cyvanor {
  /// <summary>
  /// Places an image in the slot of its Far.
  /// </summary>
  public class ActFix : Unit {
    public FarType Far { get; set; }

    public ActFix Clone() {
      return (ActFix)CloneFields();
    }
  }

  public class ActFar : Unit {
    public FarType Far { get; set; }
  }

  /// <summary>
  /// Shows an image as particles.
  /// </summary>
  public class ActParticles : Unit { }

  /// <summary>
  /// A jump to a sheet and label; an END jump leads where the sheet's EndJump points.
  /// </summary>
  public class ActJump : Unit {
    public SwitchType Switch { get; set; }
    public int ToSheet { get; set; }
    public string ToLabel { get; set; }

    /// <summary>
    /// Takes the destination of another jump.
    /// </summary>
    public void Merge(ActJump jump) {
      ToSheet = jump.ToSheet;
      ToLabel = jump.ToLabel;
    }
  }
}
