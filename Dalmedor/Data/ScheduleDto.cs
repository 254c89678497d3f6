using System;
using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// One schedule week as the server sends it.
    /// </summary>
    public class ScheduleDto
    {
        public WeekDto Week { get; set; }
        public List<DayDto> Days { get; set; }
        public bool CanConfirm { get; set; }
        public bool AllConfirmed { get; set; }
        public bool HasUnconfirmedRemarks { get; set; }
        public List<EmptyVacancyRemarkDto> EmptyVacancyRemarks { get; set; }
        public bool PlannedForMultipleCustomers { get; set; }
    }

    /// <summary>
    /// Week number and the date the week starts on.
    /// </summary>
    public class WeekDto
    {
        public int Number { get; set; }
        public DateTime From { get; set; }
    }
}
