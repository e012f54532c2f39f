/*
 * Converts between whole-second Unix time and DateTime, and joins the messages of an exception
 * chain.
 */
using System;

namespace MFCS4SimApi.Adapter
{
  internal static class Utils
  {
    public static DateTime UnixTimeToManagedTime(long timeUnix)
    {
      // Negative input returns Base.Constants.EmptyDateTime; for example, 86400 maps to 1970-01-02
      // UTC.
      if (timeUnix < 0)
        return Base.Constants.EmptyDateTime;

      var utcRef = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      return utcRef.AddTicks(timeUnix * TimeSpan.TicksPerSecond);
    }

    public static long ManagedTimeToUnixTime(DateTime timeManaged)
    {
      // MinValue and MaxValue return -1; any other value is converted to UTC, and the truncating
      // division drops fractions of a second.
      if (timeManaged.Ticks <= 0 ||
        timeManaged == DateTime.MaxValue)
        return -1;

      var timeUnix = timeManaged.ToUniversalTime();
      var utcRef = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      return (timeUnix - utcRef).Ticks / TimeSpan.TicksPerSecond;
    }

    /// <summary>
    /// Joins the messages of the exception and each inner exception with \n, outermost first.
    /// </summary>
    public static string ExpandInnerExceptions(Exception exception)
    {
      var result = exception.Message;
      while (exception.InnerException != null)
      {
        exception = exception.InnerException;
        result += "\n";
        result += exception.Message;
      }
      return result;
    }
  }
}
