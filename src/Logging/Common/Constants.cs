using System;

namespace qualelia.Logging.Common
{
   /// <summary>
   /// Constants shared by the logging classes.
   /// </summary>
   public static class Constants
   {
      /// <summary>
      /// The local standard time zone as an ISO 8601 UTC offset, such as +01:00.
      /// </summary>
      public static readonly string ISO_8601_TIME_ZONE = ToIso8601(TimeZoneInfo.Local.BaseUtcOffset);

      /// <summary>
      /// The local daylight savings time zone as an ISO 8601 UTC offset; the standard one where the
      /// zone has no daylight savings time.
      /// </summary>
      public static readonly string ISO_8601_DAYLIGHT_SAVINGS_TIME_ZONE = ToIso8601(TimeZoneInfo.Local.BaseUtcOffset +
         TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year).Delta);

      /// <summary>
      /// Write a UTC offset as +hh:mm or -hh:mm.
      /// </summary>
      /// <param name="_offset">The offset to be written.</param>
      /// <returns>The offset as an ISO 8601 string.</returns>
      private static string ToIso8601(TimeSpan _offset)
      {
         return (_offset < TimeSpan.Zero ? "-" : "+") + _offset.ToString("hh\\:mm");
      }
   }
}
