/*
 * Appends log entries to a file named from the configuration and skips messages above the
 * configured level unless Force is set. Before each write, a file larger than the limit is renamed
 * to a .bak copy, which replaces any older copy. Every exception is caught, so LogMessage never
 * throws to its callers.
 */
using MFCS4SimApi.Base;
using System;
using System.IO;
using System.Threading;

namespace MFCS4SimApi.Adapter
{
  public class FileLogger : ILogger
  {
    public FileLogger(Configuration configuration)
    {
      this.configuration = configuration;
    }

    public void LogMessage(string context, string message, LogLevel logLevel, LogOptions logOptions)
    {
      try
      {
        // Force bypasses level filtering, and without a configuration every level is written.
        if ((logOptions & LogOptions.Force) != LogOptions.Force)
          if (configuration != null && logLevel > configuration.LogLevel)
            return;

        var logPath = Misc.GetLogFilePath(configuration?.Name ?? "");
        // The limit is in megabytes and defaults to 10 when there is no configuration, for example
        // 10 gives 10485760 bytes; zero or less turns rotation off.
        var maxSize = (configuration?.LogMaxSize ?? 10L) * 1024L * 1024L;
        try
        {
          // Default maximum size of 10MB for service logs
          if(maxSize > 0)
          {
            FileInfo fileInfo = new FileInfo(logPath);
            if ((ulong) fileInfo.Length > maxSize)
            {
              string oldLogPath = logPath + ".bak";
              File.Delete(oldLogPath);
              File.Move(logPath, oldLogPath);
            }
          }
        }
        catch (FileNotFoundException)
        {
          // Ignore file not found, file will be created after this
        }

        WriteLogMessage(logPath, context, message, logLevel);
      }
      catch (Exception)
      {
      }
    }

    public void LogMessage(string context, string message, LogLevel logLevel)
    {
      LogMessage(context, message, logLevel, LogOptions.None);
    }

    private static void WriteLogMessage(string logFilePath, string context, string message, LogLevel logLevel)
    {
      try
      {
        // Each entry is a header line with the timestamp, thread id, level and context, then the
        // message with its line breaks converted to the writer's, then a separator line.
        using (var stream = new FileStream(logFilePath, FileMode.Append))
        using (var writer = new StreamWriter(stream, new System.Text.UTF8Encoding()))
          writer.WriteLine("[{1:O}] [TID:{2}] [{3}] [{4}]{0}{5}{0}------------------------------",
            writer.NewLine,
            DateTimeOffset.Now,
            Thread.CurrentThread.ManagedThreadId,
            logLevel,
            context,
            message?.Replace("\n", writer.NewLine));
      }
      catch (Exception)
      {
      }
    }

    private readonly Configuration configuration;
  }
}
