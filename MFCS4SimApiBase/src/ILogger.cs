/*
 * Declares the logger that tag IO methods receive, along with its severity levels and combinable
 * option flags.
 */
using System;

namespace MFCS4SimApi.Base {
    public interface ILogger {
        void LogMessage(string context, string message, LogLevel logLevel,
            LogOptions logOptions);
        void LogMessage(string context, string message, LogLevel logLevel);
    }

    public enum LogLevel {
        Critical,
        Error,
        Warning,
        Information,
        Debug
    }

    [Flags]
    public enum LogOptions {
        /// <summary>
        /// Zero, so it means no flag is set.
        /// </summary>
        None = 0,
        Force = 1
    }
}
