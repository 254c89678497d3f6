/*
 * Holds a time range and formats it as "hh:mm - hh:mm": 8:30 to 17:00 gives "08:30 - 17:00".
 */
using System;

namespace Dalmedor.ViewModels
{
    public class ExtraAvailabilityTemplate
    {
        public TimeSpan FromTime { get; set; }

        public TimeSpan ToTime { get; set; }

        public string FormattedTimes
        {
            get
            {
                return string.Format("{0:hh\\:mm} - {1:hh\\:mm}", this.FromTime, this.ToTime);
            }
        }
    }
}
