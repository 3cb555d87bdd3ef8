// The project's own small helpers: string and number extensions that GameClock chains on the server's answer.
using System;
using System.Globalization;

namespace Useful
{
    public static class UsefulExtensions
    {
        /// <summary>The answer without surrounding whitespace and quotes; null becomes "".</summary>
        public static string AutoCheckString(this string s)
        {
            return s == null ? "" : s.Trim().Trim('"', '\'').Trim();
        }

        /// <summary>The number the text holds, 0 when it holds none.</summary>
        public static double TryParseDouble(this string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>Milliseconds since 1970-01-01 UTC as local time.</summary>
        public static DateTime ConvertIntDateTime_millisecond(this double ms)
        {
            return DateTime.SpecifyKind(new DateTime(1970, 1, 1).AddMilliseconds(ms), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
