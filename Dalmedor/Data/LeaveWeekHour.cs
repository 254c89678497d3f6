using System;
using System.Globalization;

namespace Dalmedor.Data
{
    /// <summary>
    /// An hours field of the add leave form: the whole request, or one week of it.
    /// </summary>
    public class LeaveWeekHour
    {
        public string Label { get; set; }
        public string Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Duration read in the current culture; 0 when it is empty or not a number.
        /// </summary>
        public decimal DurationDecimal => decimal.TryParse(Duration, NumberStyles.Number, CultureInfo.CurrentCulture, out var hours) ? hours : 0;
    }
}
