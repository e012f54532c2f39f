using System;
using System.Threading;
using MFCS4SimApi.Base;

namespace MFCS4SimApi.Adapter
{
	/// <summary>
	/// For testability
	/// </summary>
	public class ConsoleLogger : ILogger
	{
		private readonly Configuration configuration;

		public ConsoleLogger(Configuration configuration)
		{
			this.configuration = configuration;
		}

		public void LogMessage(string context, string message, LogLevel logLevel, LogOptions logOptions)
		{
			// Force bypasses the level filter, and with no configuration everything is
			// logged. Levels at or below the configured level are written.
			if ((logOptions.HasFlag(LogOptions.Force)) || (configuration == null) || (logLevel <= configuration.LogLevel))
			{
				WriteLogMessage(context, message, logLevel);
			}
		}
		public void LogMessage(string context, string message, LogLevel logLevel)
		{
			LogMessage(context, message, logLevel, LogOptions.None);
		}

		private static void WriteLogMessage(string context, string message, LogLevel logLevel)
		{
			try
			{
				var lineSep = "\n";
				// Logging failures are swallowed so they never break the caller.
				Console.WriteLine("[{1:O}] [TID:{2}] [{3}] [{4}]{0}{5}{0}------------------------------", lineSep, DateTimeOffset.Now, Thread.CurrentThread.ManagedThreadId, logLevel, context, message?.Replace("\n", lineSep));

			}
			catch (Exception)
			{
				// ignored
			}
		}
	}
}
