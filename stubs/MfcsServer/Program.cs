/*
 * Serves MfcsServer on the given or default prefix until killed.
 */
using System;
using System.IO;
using System.Threading;

namespace MFCS4SimApi.Stubs
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:16669/";
      var dataFilePath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
      using (var server = new MfcsServer(prefix, dataFilePath))
      {
        server.Start();
        Console.WriteLine($"MFCS 4 stand-in server on {prefix} with data from {dataFilePath}; Ctrl+C stops it.");
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
