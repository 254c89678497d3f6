/*
 * Holds the name and code of one cost center used when clocking.
 */
namespace Dalmedor.Data
{
    public class ClockCostCenterDto
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }
}
