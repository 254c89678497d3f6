namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of a leave request with its Dutch display texts.
    /// </summary>
    public class Leave : LeaveDto
    {
        public int Year { get; set; }
        public bool IsFirstOfYear { get; set; }
        public string FormattedLeaveType { get; set; }
        public string FormattedHoursOfLeave { get; set; }
        public string FormattedDate { get; set; }
        public string FormattedConfirmationState { get; set; }
        public string FormattedShortConfirmationState { get; set; }
    }
}
