using System;
using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// Information needed to show the AddTimeOff view of the application
    /// </summary>
    public class AddLeaveInfoDto
    {
        /// <summary>
        /// Server settings and choice lists for the add leave form.
        /// </summary>
        public bool ViewNetHoursField { get; set; }
        public DateTime MinStartDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Sent as a number, not as a DayOfWeek value.
        /// </summary>
        public int FirstDayOfWeek { get; set; }
        public List<LeaveTemplate> LeaveTemplates { get; set; }
        public List<LeaveType> LeaveTypes { get; set; }
        public List<int> NetToZeroLeaveTypeIds { get; set; }
    }
}
