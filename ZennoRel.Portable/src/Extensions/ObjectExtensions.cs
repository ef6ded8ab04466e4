using System;

namespace ZennoRel.Portable.Extensions
{
    public static class ObjectExtensions
    {
        public static string ToNotificationDateString(this DateTime dtToConvert)
        {
            // The age is measured against UtcNow, so the input must be UTC or the result shifts by
            // the local offset.
            TimeSpan end = DateTime.UtcNow - dtToConvert;

            // The largest whole unit wins, so 26 hours gives " 1d". Ten seconds or less, or a
            // future time, gives " now".
            if (end.Days >= 1)
                return " " + end.Days + "d";
            else if (end.Hours >= 1)
                return " " + end.Hours + "h";
            else if (end.Minutes >= 1)
                return " " + end.Minutes + "m";
            else if (end.Seconds > 10)
                return " " + end.Seconds + "s";
            else
                return " now";
        }
    }
}
