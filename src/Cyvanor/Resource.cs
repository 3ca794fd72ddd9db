/*
 * A named binary blob with its extension stored without the dot. Load reads a whole file into
 * memory, names the resource by the file name, and returns null with a logged error if that fails.
 */
namespace Cyvanor {
  using System.IO;
  using Melvemex;

  public class Resource {
    public string Name;
    public string Ext;
    public byte[] Data;

    public Resource() {}

    public static Resource Load(string path) {
      FileStream stream = null;
      try {
        var res = new Resource();

        stream = new FileStream(path, FileMode.Open);
        res.Data = new byte[stream.Length];
        stream.Read(res.Data, 0, (int)stream.Length);
        res.Name = Path.GetFileName(path);
        res.Ext  = Path.GetExtension(res.Name);
        res.Ext  = res.Ext.Replace(".", string.Empty);
        return res;
      }
      catch(System.Exception e) {
        Log.Singleton().Error = "Resource.Load(): " + e.Message;
        return null;
      }
      finally {
        if(stream != null)
          stream.Close();
      }
    }
  }
}
