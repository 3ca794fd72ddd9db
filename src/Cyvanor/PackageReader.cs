using System.IO;
using System.Text;

namespace Cyvanor {
  /// <summary>
  /// Reads a story package that PackageWriter wrote.
  /// </summary>
  public class PackageReader : BinaryReader {
    /// <summary>
    /// The 4-character header that CheckHeader read.
    /// </summary>
    public string Header { get; private set; }

    public PackageReader(Stream stream) : base(stream, Encoding.UTF8) { }

    /// <summary>
    /// Reads the header's 4 bytes and nothing beyond them.
    /// </summary>
    public void CheckHeader() {
      Header = Encoding.ASCII.GetString(ReadBytes(4));
    }

    public bool Take(out string name, out string content) {
      byte[] bytes;
      var result = Take(out name, out bytes);
      content = result ? Encoding.UTF8.GetString(bytes) : null;
      return result;
    }

    /// <summary>
    /// Reads the next entry: false at the end of the stream or on a broken entry.
    /// </summary>
    public bool Take(out string name, out byte[] bytes) {
      name  = null;
      bytes = null;
      try {
        name = ReadString();
        var length = ReadInt32();
        if(length < 0)
          return false;
        bytes = ReadBytes(length);
        return bytes.Length == length;
      }
      catch(EndOfStreamException) {
        return false;
      }
    }
  }
}
