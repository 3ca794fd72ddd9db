using System.IO;
using System.Text;

namespace Cyvanor {
  /// <summary>
  /// Writes a story package: a 4-character header, then named entries, each the name and its data
  /// with the data's length before it.
  /// </summary>
  public class PackageWriter : BinaryWriter {
    public PackageWriter(Stream stream) : base(stream, Encoding.UTF8) { }

    /// <summary>
    /// Writes the header as its 4 bytes.
    /// </summary>
    public void PushHeader(string header) {
      Write(Encoding.ASCII.GetBytes(header));
    }

    public void Push(string name, string content) {
      Push(name, Encoding.UTF8.GetBytes(content));
    }

    public void Push(string name, byte[] data) {
      Write(name);
      Write(data.Length);
      Write(data);
    }
  }
}
