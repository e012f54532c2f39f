/*
 * Checks saving and loading a Configuration, with the password stored encrypted and every
 * validation error reported at once, the level filter and size rotation of both loggers, and the
 * helpers EscapeIdentifier and Client.CalculateChunks. Each test works on files under its own
 * configuration name, except the round trip, which saves under the empty name that is stored as
 * "Default".
 */
using System;
using System.IO;
using MFCS4SimApi.Adapter;
using MFCS4SimApi.Adapter.API;
using MFCS4SimApi.Base;
using Xunit;

namespace MFCS4SimApi.Tests
{
  public class SettingsAndLoggingTests
  {
    public SettingsAndLoggingTests()
    {
      // The host's installer creates this folder; the product code does not.
      Directory.CreateDirectory(Path.GetDirectoryName(Configuration.GetLogFilePath("")));
    }

    [Fact]
    public void SaveThenLoadGivesTheSettingsBackWithThePasswordStoredEncrypted()
    {
      // InitZones runs before TimeZoneNames is read; the middle entry is just some zone this
      // machine has.
      ZoneList.InitZones();
      var zone = ZoneList.TimeZoneNames[ZoneList.TimeZoneNames.Count / 2].ZoneDisplayName;
      new Configuration("")
      {
        ServerAddress = "http://mfcs.example:16669/", MaxConcurrentRequests = 7, LogLevel = LogLevel.Warning, LogMaxSize = 3,
        EnableMFCS49xServerWorkaround = true, MFCSServerTimeZone = zone, UserName = "operator", Password = "s3cret"
      }.Save();

      // The settings file is the log path of "Default" with its extension changed to .xml.
      var fileText = File.ReadAllText(Path.ChangeExtension(Configuration.GetLogFilePath("Default"), ".xml"));
      Assert.DoesNotContain("s3cret", fileText);
      // The password must be stored in some non-empty form, but not as the plain text.
      Assert.Matches("<Password>[^<]+</Password>", fileText);

      var loaded = Configuration.Load("");
      Assert.Equal("Default", loaded.Name);
      Assert.Equal("http://mfcs.example:16669/", loaded.ServerAddress);
      Assert.Equal((7u, LogLevel.Warning, 3ul, true, zone), (loaded.MaxConcurrentRequests, loaded.LogLevel, loaded.LogMaxSize, loaded.EnableMFCS49xServerWorkaround, loaded.MFCSServerTimeZone));
      Assert.Equal(("operator", "s3cret"), (loaded.UserName, loaded.Password));
      // A name with no saved file loads as null instead of throwing.
      Assert.Null(Configuration.Load("NoSuchConfiguration"));
      // A name that no zone of this machine has converts to no zone, which reads as the default.
      Assert.Null(new TimeZoneNameConverter().ConvertFrom("(UTC+99:00) No Such Zone"));
    }

    [Fact]
    public void SaveListsEveryErrorAndLeavesTheExistingFileAsItWas()
    {
      var configuration = new Configuration("TestInvalid") { ServerAddress = "http://mfcs.example/", MaxConcurrentRequests = 2 };
      configuration.Save();
      var path = Path.ChangeExtension(Configuration.GetLogFilePath("TestInvalid"), ".xml");
      var before = File.ReadAllText(path);

      // Both settings are made invalid together, and the single exception is expected to name both
      // errors.
      configuration.ServerAddress = "ftp://mfcs.example/";
      configuration.MaxConcurrentRequests = 0;
      var error = Assert.Throws<Exception>(() => configuration.Save());
      Assert.Contains("valid server address", error.Message);
      Assert.Contains("between 1 and 20", error.Message);

      configuration.ServerAddress = "http://mfcs.example/";
      // 21 lies just past the allowed range of 1 to 20.
      configuration.MaxConcurrentRequests = 21;
      Assert.Contains("between 1 and 20", Assert.Throws<Exception>(() => configuration.Save()).Message);
      // After two failed saves the file still holds the first valid save.
      Assert.Equal(before, File.ReadAllText(path));
    }

    [Fact]
    public void EscapeIdentifierEscapesBackslashesAndQuotesOnly()
    {
      // As C# literals: TIC\1."PV" becomes TIC\\1.\"PV\", with one backslash put before each
      // backslash and each quote.
      Assert.Equal("TIC\\\\1.\\\"PV\\\"", ConfigurationIdentifierUtility.EscapeIdentifier("TIC\\1.\"PV\""));
      Assert.Equal("", ConfigurationIdentifierUtility.EscapeIdentifier(null));
    }

    [Fact]
    public void LoggersWriteBelowTheLogLevelOnlyWhenForced()
    {
      // At level Warning, Debug is dropped and Error kept, while LogOptions.Force writes Debug
      // anyway.
      var configuration = new Configuration("TestLevel") { LogLevel = LogLevel.Warning };
      var logPath = Configuration.GetLogFilePath("TestLevel");
      File.Delete(logPath);
      var console = new StringWriter();
      var standardOutput = Console.Out;
      // Console output is captured so that ConsoleLogger's lines can be checked; finally restores
      // the real output even if a logger throws.
      Console.SetOut(console);
      try
      {
        foreach (var logger in new ILogger[] { new ConsoleLogger(configuration), new FileLogger(configuration) })
        {
          logger.LogMessage("test", "debug dropped", LogLevel.Debug);
          logger.LogMessage("test", "error kept", LogLevel.Error);
          logger.LogMessage("test", "debug forced", LogLevel.Debug, LogOptions.Force);
        }
      }
      finally
      {
        Console.SetOut(standardOutput);
      }

      foreach (var written in new[] { console.ToString(), File.ReadAllText(logPath) })
      {
        Assert.DoesNotContain("debug dropped", written);
        Assert.Contains("error kept", written);
        Assert.Contains("debug forced", written);
      }
    }

    [Fact]
    public void FileLoggerMovesTheLogAsideOnlyPastLogMaxSize()
    {
      var logPath = Configuration.GetLogFilePath("TestRotation");
      File.Delete(logPath + ".bak");
      // The log is one byte over 1024 * 1024, which a LogMaxSize of 1 is expected to exceed.
      File.WriteAllText(logPath, new string('x', 1024 * 1024 + 1));

      // LogMaxSize 0 means no limit, so the oversized log is appended to and not moved.
      new FileLogger(new Configuration("TestRotation") { LogMaxSize = 0 }).LogMessage("test", "no limit", LogLevel.Error);
      Assert.False(File.Exists(logPath + ".bak"));

      // With a limit of 1 the old file, now holding "no limit", moves to .bak, and a fresh log
      // under 1024 bytes holds the new line.
      new FileLogger(new Configuration("TestRotation") { LogMaxSize = 1 }).LogMessage("test", "after rotation", LogLevel.Error);
      Assert.Contains("no limit", File.ReadAllText(logPath + ".bak"));
      Assert.Contains("after rotation", File.ReadAllText(logPath));
      Assert.True(new FileInfo(logPath).Length < 1024);
    }

    [Fact]
    public void CalculateChunksSplitsTheObservationsAndRejectsBadArguments()
    {
      // Results compare as pairs of longs; a negative interval, zero observations or zero requests
      // each throw ArgumentException.
      Assert.Equal((3L, 4L), Client.CalculateChunks(TimeSpan.FromMinutes(15), 13, 3));
      Assert.Equal((1L, 10L), Client.CalculateChunks(TimeSpan.FromMinutes(1), 10, 5));
      Assert.Throws<ArgumentException>(() => Client.CalculateChunks(TimeSpan.FromSeconds(-1), 10, 5));
      Assert.Throws<ArgumentException>(() => Client.CalculateChunks(TimeSpan.FromSeconds(1), 0, 5));
      Assert.Throws<ArgumentException>(() => Client.CalculateChunks(TimeSpan.FromSeconds(1), 10, 0));
    }
  }
}
