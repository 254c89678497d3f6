using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// Represents an availability
    /// </summary>
    public class AvailabilityDto
    {
        // Represents the id of an actual availability in our system
        public string Key { get; set; }
        /// <summary>
        /// Period with its type and whether it may be deleted.
        /// </summary>
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// When deleting is not allowed, NotDeletableReason holds the reason.
        /// </summary>
        public bool IsDeletable { get; set; }
        public string NotDeletableReason { get; set; }
    }
}
