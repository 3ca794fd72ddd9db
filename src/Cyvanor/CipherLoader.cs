using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Cyvanor {
  /// <summary>
  /// The VS4C file: the "VS4C" header, then a package enciphered with AES (CBC), its IV first.
  /// </summary>
  public class CipherLoader {
    const string HEADER = "VS4C";

    static readonly byte[] _Key = {
      0x3a, 0x91, 0x5e, 0xc7, 0x12, 0x6b, 0xf0, 0x84, 0x2d, 0xb9, 0x47, 0xe3, 0x58, 0x0c, 0xa6, 0x7f,
      0xd2, 0x19, 0x8e, 0x64, 0xbb, 0x35, 0x70, 0xce, 0x03, 0x9f, 0x4a, 0xe8, 0x26, 0xd7, 0x61, 0xb5
    };

    /// <summary>
    /// Writes the header and the enciphered package bytes.
    /// </summary>
    public void Encode(Stream stream, byte[] bytes) {
      using(var aes = Aes.Create()) {
        aes.Key = _Key;
        stream.Write(Encoding.ASCII.GetBytes(HEADER));
        stream.Write(aes.IV);
        stream.Write(aes.EncryptCbc(bytes, aes.IV));
      }
    }

    /// <summary>
    /// Reads the rest of a stream whose header was read, and gives the plain package bytes.
    /// </summary>
    public byte[] Decode(Stream stream) {
      using(var aes = Aes.Create())
      using(var memory = new MemoryStream()) {
        aes.Key = _Key;
        stream.CopyTo(memory);
        var data = memory.ToArray();
        var iv = aes.BlockSize / 8;
        return aes.DecryptCbc(data.AsSpan(iv), data.AsSpan(0, iv));
      }
    }
  }
}
