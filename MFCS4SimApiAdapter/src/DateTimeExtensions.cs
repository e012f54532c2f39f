/*
 * Formats a DateTime as UTC in round-trip ISO 8601 form for query strings.
 */
using System;

namespace MFCS4SimApi.Adapter
{
  public static class DateTimeExtensions
  {
    public static string ToIsoString(this DateTime dt)
    {
      return dt.ToUniversalTime().ToString("o");
    }
  }
}
