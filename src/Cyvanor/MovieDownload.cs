/*
 * Fetches movies through a caching client and gives a file URL for a cached name. SetConfig must
 * run before Initialize, Download or GetPath, because it creates the client in the configured temp
 * directory.
 */
using Melvemex;

namespace Cyvanor {
  /// <summary>
  /// 動画の管理をする
  /// </summary>
	internal class MovieDownload {
    CachingApiClient _Client;

    public MovieDownload() {
    }

    /// <summary>
    /// 設定を保持する
    /// </summary>
    public void SetConfig(GameConfig config) {
      _Client = CachingApiClient.Factory(config.TempDir);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize() {
      Download("http://movies.example/staff/sp2/movie/sp2.mp4");
    }

    /// <summary>
    /// ムービーを読み込ます
    /// </summary>
    public void Download(string url) {
      _Client.RequestAsync(url);
    }

    /// <summary>
    /// 再生しているムービのパス
    /// </summary>
    public string GetPath(string name) {
      if(name == null)
        return null;

      return "file:///" + _Client.GetPath(name);
    }
	}
}
