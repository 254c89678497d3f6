using System;
using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// Represents a day (with multiple shifts)
    /// </summary>
    public class DayDto
    {
        /// <summary>
        /// Shifts on this date.
        /// </summary>
        public DateTime Date { get; set; }
        public List<ShiftDto> Shifts { get; set; }
    }
}
