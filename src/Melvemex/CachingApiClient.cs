using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvemex {
  /// <summary>
  /// Downloads files into a cache folder, each under the file name of its URL.
  /// </summary>
  public class CachingApiClient {
    static HttpClient _Http = new HttpClient();

    string _Dir;

    CachingApiClient(string dir) {
      _Dir = dir;
    }

    /// <summary>
    /// A client that caches into dir, made if it is missing.
    /// </summary>
    public static CachingApiClient Factory(string dir) {
      Directory.CreateDirectory(dir);
      return new CachingApiClient(dir);
    }

    /// <summary>
    /// Downloads url in the background, unless its file is already cached. A failure is logged and
    /// leaves no file under that name.
    /// </summary>
    public Task RequestAsync(string url) {
      var path = GetPath(Path.GetFileName(new Uri(url).AbsolutePath));
      if(File.Exists(path))
        return Task.CompletedTask;

      return Task.Run(async () => {
        var part = path + ".part";
        try {
          using(var response = await _Http.GetAsync(url)) {
            response.EnsureSuccessStatusCode();
            using(var file = File.Create(part))
              await response.Content.CopyToAsync(file);
          }
          File.Move(part, path, true);
        }
        catch(Exception e) {
          File.Delete(part);
          Log.Singleton().Error = "CachingApiClient.RequestAsync(): " + url + " " + e.Message;
        }
      });
    }

    /// <summary>
    /// The full path of name in the cache folder.
    /// </summary>
    public string GetPath(string name) {
      return Path.GetFullPath(Path.Combine(_Dir, name));
    }
  }
}
