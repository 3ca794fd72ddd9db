using System.Collections.Generic;

namespace Cyvanor {
  /// <summary>
  /// One sheet of a story: its pages hold the pieces that are played in order.
  /// </summary>
  public class Sheet : Unit {
    public int Number { get; set; }

    /// <summary>
    /// The sheet that ToHash wrote, or null when the dictionary holds another unit.
    /// </summary>
    public static new Sheet Parse(Dictionary<string, object> d) {
      return Unit.Parse(d) as Sheet;
    }
  }
}
