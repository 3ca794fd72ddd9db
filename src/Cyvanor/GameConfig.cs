namespace Cyvanor {
  /// <summary>
  /// The player's settings that the host hands to Player and MovieDownload.
  /// </summary>
  public class GameConfig {
    public string UserFirstName { get; set; }
    public string UserLastName { get; set; }
    /// <summary>
    /// The folder that downloaded movies are kept in.
    /// </summary>
    public string TempDir { get; set; }
  }
}
