using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// One period of a leave request; times are TimeSpan texts such as "08:00:00".
    /// </summary>
    public class LeavePeriod
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public decimal NetHours { get; set; }
        public int WeekNumber { get; set; }
    }
}
