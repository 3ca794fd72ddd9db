using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cyvanor;
using Melvemex;
using Xunit;

public class MovieDownloadTests {
  [Fact]
  public void DownloadsIntoTempDirAndLogsAMissingFile() {
    // Binding port 0 lets the system pick a free port, which is released and then given to the
    // HttpListener.
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    var port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
    var server = new HttpListener();
    server.Prefixes.Add("http://127.0.0.1:" + port + "/");
    server.Start();
    // Serves sp2.mp4, and 404 for anything else, until the test ends.
    new Thread(() => {
      try {
        while(true) {
          var context = server.GetContext();
          if(context.Request.Url.AbsolutePath == "/movie/sp2.mp4")
            context.Response.OutputStream.Write(Encoding.ASCII.GetBytes("movie"));
          else
            context.Response.StatusCode = 404;
          context.Response.Close();
        }
      }
      catch(HttpListenerException) { }
    }) { IsBackground = true }.Start();

    var dir = Path.Combine(Path.GetTempPath(), "cyvanor-test-" + Guid.NewGuid());
    var movies = new MovieDownload();
    movies.SetConfig(new GameConfig { TempDir = dir });
    try {
      // Download returns before the file arrives, so the loop below polls, up to 100 times 100 ms,
      // until both results show.
      movies.Download("http://127.0.0.1:" + port + "/movie/sp2.mp4");
      movies.Download("http://127.0.0.1:" + port + "/movie/none.mp4");
      var file = Path.Combine(dir, "sp2.mp4");
      for(var i = 0; i < 100 && !(File.Exists(file) && Log.Singleton().Error.Contains("none.mp4")); i++)
        Thread.Sleep(100);

      Assert.Equal("movie", File.ReadAllText(file));
      Assert.Equal("file:///" + file, movies.GetPath("sp2.mp4"));
      // A null name gives null rather than a path.
      Assert.Null(movies.GetPath(null));
      Assert.Contains("none.mp4", Log.Singleton().Error);
      // A failed download leaves no file under the movie's name.
      Assert.False(File.Exists(Path.Combine(dir, "none.mp4")));
    }
    finally {
      // Stopping the listener makes GetContext throw HttpListenerException, which ends the serving
      // thread.
      server.Stop();
      Directory.Delete(dir, true);
    }
  }
}
