/*
 * Formats a decimal hour count as hours and minutes, so 1.5 gives "1:30 uur" and 25.25 gives
 * "25:15 uur" without wrapping at 24.
 */
using System;

namespace Dalmedor.Tools
{
    public class TimeFormatter
    {
        public static string DoubleToFormatted(double hours)
        {
            var time = TimeSpan.FromHours(hours);

            return string.Format("{0:D1}:{1:D2} uur",
                (int)Math.Floor(time.TotalHours), time.Minutes);
        }
    }
}
