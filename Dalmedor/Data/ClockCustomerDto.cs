/*
 * Holds a clocking customer's id and name along with its cost centers.
 */
using System.Collections.Generic;

namespace Dalmedor.Data
{
    public class ClockCustomerDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<ClockCostCenterDto> CostCenters {get;set;}
    }
}
