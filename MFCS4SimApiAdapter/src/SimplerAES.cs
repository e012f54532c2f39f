/*
 * Encrypts and decrypts with AES using a key and IV fixed in static fields and shared by every
 * call. The string overloads wrap the byte transform with UTF-8 and Base64, so Decrypt(string)
 * expects Base64 text of the kind Encrypt(string) produces.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MFCS4SimApi.Adapter
{
  static class SimplerAES
  {
    // placeholder key material
    private static readonly byte[] key = new byte[32];
    /// <summary>
    /// Sixteen bytes, matching the AES block size; the 32-byte key selects AES-256.
    /// </summary>
    private static readonly byte[] vector = new byte[16];

    public static string Encrypt(string unencrypted)
    {
      return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(unencrypted)));
    }

    public static string Decrypt(string encrypted)
    {
      return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encrypted)));
    }

    public static byte[] Encrypt(byte[] buffer)
    {
      using (var cryptoProvider = new AesCryptoServiceProvider())
        return Transform(buffer, cryptoProvider.CreateEncryptor(key, vector));
    }

    public static byte[] Decrypt(byte[] buffer)
    {
      using (var cryptoProvider = new AesCryptoServiceProvider())
        return Transform(buffer, cryptoProvider.CreateDecryptor(key, vector));
    }

    private static byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
      using (var stream = new MemoryStream())
      {
        // The CryptoStream must be disposed before ToArray so that its final padded block is
        // flushed into the memory stream.
        using (var cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
          cs.Write(buffer, 0, buffer.Length);
        return stream.ToArray();
      }
    }
  }
}
