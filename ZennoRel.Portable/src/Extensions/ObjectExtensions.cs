/*
 * Formats how long ago a UTC time was as a short suffix with a leading space, using the largest
 * whole unit.
 */
using System;

namespace ZennoRel.Portable.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToNotificationDateString(this DateTime dtToConvert)
        {
            TimeSpan age = DateTime.UtcNow - dtToConvert;

            // 26 hours ago gives " 1d", 90 seconds gives " 1m", and 10 seconds or less, or a
            // future time, gives " now".
            if (age.Days >= 1)
                return " " + age.Days + "d";
            else if (age.Hours >= 1)
                return " " + age.Hours + "h";
            else if (age.Minutes >= 1)
                return " " + age.Minutes + "m";
            else if (age.Seconds > 10)
                return " " + age.Seconds + "s";
            else
                return " now";
        }
    }
}
