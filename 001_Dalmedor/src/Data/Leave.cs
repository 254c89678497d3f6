using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of a leave request with its Dutch display texts.
    /// </summary>
    public class Leave
    {
        public string Key { get; set; }
        public string LeaveType { get; set; }
        public string Reason { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string ConfirmationState { get; set; }
        public DateTime? ConfirmedOrDeclinedOn { get; set; }
        public DateTime RequestedOn { get; set; }
        public bool IsDeletable { get; set; }
        public double? TotalHoursOfLeave { get; set; }
        public int Year { get; set; }
        public bool IsFirstOfYear { get; set; }
        public string FormattedLeaveType { get; set; }
        public string FormattedHoursOfLeave { get; set; }
        public string FormattedDate { get; set; }
        public string FormattedConfirmationState { get; set; }
        public string FormattedShortConfirmationState { get; set; }
    }
}
