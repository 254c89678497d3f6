using System;
using System.Collections.Generic;
using Dalmedor.ViewModels;

namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of a schedule week, with its days ready for display.
    /// </summary>
    public class Schedule
    {
        public int WeekNumber { get; set; }
        public DateTime StartDate { get; set; }
        public bool CanBeConfirmed { get; set; }
        public bool IsConfirmed { get; set; }
        public List<ScheduleDayViewModel> Days { get; set; }
        public bool HasUnconfirmedRemarks { get; set; }
        public List<EmptyVacancyRemarkDto> EmptyVacancyRemarks { get; set; }
    }
}
