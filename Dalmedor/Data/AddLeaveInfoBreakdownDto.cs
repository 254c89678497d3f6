/*
 * Holds one week of a leave breakdown. ContractHours is nullable, so a missing value can be told
 * apart from zero.
 */
using System;

namespace Dalmedor.Data
{
    public class AddLeaveInfoBreakdownDto
    {
        public int WeekNumber { get; set; }
        public DateTime DateOfFirstDayOfWeek { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal NetHours { get; set; }
        public decimal? ContractHours { get; set; }
    }
}
