/*
 * A data holder with no logic. ConfirmedOrDeclinedOn and TotalHoursOfLeave are nullable and may be
 * absent, while From, To and RequestedOn default to DateTime.MinValue when not set.
 */
using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// A leave request as the server sends it.
    /// </summary>
    public class LeaveDto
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
    }
}
