/*
 * Wraps the clocking customer list; each customer carries its own cost centers.
 */
using System.Collections.Generic;

namespace Dalmedor.Data
{
    public class ClockOverviewDto
    {
        public List<ClockCustomerDto> Customers { get; set; }
    }
}
