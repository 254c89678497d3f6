/*
 * Carries the start and end moments of an availability to add.
 */
namespace Dalmedor.Data
{
    public class AddAvailabilityDto
    {
        public System.DateTime From { get; set; }

		public System.DateTime To { get; set; }
    }
}
