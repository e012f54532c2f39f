/*
 * Builds file paths inside a fixed folder under the machine-wide application data directory; log
 * file names have the configured name inserted into a fixed pattern.
 */
using System.IO;
using System.Security.Cryptography;

namespace MFCS4SimApi.Adapter
{
  internal static class Misc
  {
    public static string GetFilePath(string fileName)
    {
      return Path.Combine(Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Cynevel"), @"SimApi"), fileName);
    }

    public static string GetLogFilePath(string name)
    {
      return GetFilePath($"MFCS4SimApi{name}.log");
    }
  }
}
