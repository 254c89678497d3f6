using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// The standard periods offered for extra availability.
    /// </summary>
    public class ExtraAvailabilityTimeSlotsDto
    {
        public List<ExtraAvailabilityTimeSlotDto> ExtraAvailabilityTimeSlots { get; set; }
    }

    /// <summary>
    /// From and To as "HH:mm".
    /// </summary>
    public class ExtraAvailabilityTimeSlotDto
    {
        public string From { get; set; }

        public string To { get; set; }
    }
}
