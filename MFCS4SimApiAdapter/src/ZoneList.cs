/*
 * Collects the system time zones and offers them as an exclusive list of standard values through
 * TimeZoneNameConverter. InitZones must run first, because until then TimeZoneNames is empty and
 * GetDefaultTimeZone returns null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace MFCS4SimApi.Adapter
{
  public class ZoneListItem
  {
    public string ZoneId;
    public string ZoneDisplayName;

    public override string ToString()
    {
      return ZoneDisplayName;
    }
  }

  public static class ZoneList
  {
    private const string DefaultTimeZoneId = "UTC";
    public static List<ZoneListItem> TimeZoneNames { get; private set; } = new List<ZoneListItem>();
    static string DefaultTimeZone;

    public static void InitZones()
    {
      // Clearing the list first means repeated calls rebuild it instead of adding duplicate
      // entries.
      TimeZoneNames.Clear();
      var timeZones = TimeZoneInfo.GetSystemTimeZones();
      foreach (var tz in timeZones)
        TimeZoneNames.Add(new ZoneListItem { ZoneId = tz.Id, ZoneDisplayName = tz.DisplayName });
      
      // Falls back to a fixed display string when no system zone has the id UTC.
      DefaultTimeZone = TimeZoneNames.Find(z => z.ZoneId == DefaultTimeZoneId)?.ZoneDisplayName ?? "(UTC) Coordinated Universal Time";
    }

    public static string GetDefaultTimeZoneId()
    {
      // Returns the id, while GetDefaultTimeZone returns the display name that InitZones sets.
      return DefaultTimeZoneId;
    }
    public static string GetDefaultTimeZone()
    {
      return DefaultTimeZone;
    }
  }

  public class TimeZoneNameConverter : TypeConverter
  {
    /// <summary>
    /// The standard values are the ZoneListItem objects, which show as their display names through
    /// ToString.
    /// </summary>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      return new StandardValuesCollection(ZoneList.TimeZoneNames.ToList());
    }
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))  // we are comparing strings here and not ZoneListItems
        return true;
      return base.CanConvertFrom(context, sourceType);
    }
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value?.GetType() == typeof(string))  // we are comparing strings here and not ZoneListItems
        return ZoneList.TimeZoneNames.Where(z => z.ZoneDisplayName == (string)value).FirstOrDefault()?.ToString();
      return base.ConvertFrom(context, culture, value);
    }
  }
}
