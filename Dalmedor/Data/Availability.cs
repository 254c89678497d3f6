/*
 * Holds one availability for display: key, time range, extra and deletable flags, the reason it
 * can't be deleted, and preformatted times.
 */
using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of an availability
    /// </summary>
    public class Availability
    {
        public string Key { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public bool IsExtra { get; set; }
        public bool IsDeletable { get; set; }
        public string NotDeletableReason { get; set; }
        public string FormattedTimes { get; set; }
    }
}
