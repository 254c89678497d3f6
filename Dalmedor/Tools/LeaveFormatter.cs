/*
 * Turns a leave period into short display text. Depending on the period, it shows a single day, a
 * time span within one day, or a "t/m" range with or without times.
 */
using System;

namespace Dalmedor.Tools
{
    public class LeaveFormatter
    {
        public static string FormattedDates(DateTime from, DateTime to)
        {
            var format = string.Empty;
            // Whole-day periods run from midnight to midnight, and the end moment is exclusive.
            var isWholeDay = from.Hour == 0 && from.Minute == 0 && to.Hour == 0 && to.Minute == 0;

            // Exactly one whole day, such as 3 Mar 00:00 to 4 Mar 00:00, shows only the start
            // date.
            if (to - from == TimeSpan.FromDays(1) && isWholeDay)
            {
                return $"{from:%d MMM}";
            }

            if (from.Date.Date == to.Date.Date)
            {
                return $"{from:%d MMM} ({from:HH:mm} - {to:HH:mm})";
            }

            if (from.Date.Date != to.Date.Date)
            {
                if (isWholeDay)
                {
                    if (from.Date.Month == to.Date.Month)
                    {
                        format = "{0:%d} t/m {1:%d MMM}";
                    }
                    else
                    {
                        format = "{0:%d MMM} t/m {1:%d MMM}";
                    }
                }
                else
                {
                    format = "{0:%d MMM} ({0:HH:mm}) t/m {1:%d MMM} ({1:HH:mm})";
                }
            }

            // The exclusive end moves back a day for display, so 3 Mar to 6 Mar 00:00 reads as 3
            // t/m 5 followed by the month.
            if (isWholeDay)
            {
                to = to.AddDays(-1);
            }

            return string.Format(format, from, to);
        }
    }
}
