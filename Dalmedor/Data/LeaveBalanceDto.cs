using System;
using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// A balance of one leave type with the mutations that made it.
    /// </summary>
    public class LeaveBalanceDto
    {
        public string Type { get; set; }
        public string TypeName { get; set; }
        public decimal CurrentBalance { get; set; }
        public List<LeaveBalanceMutationDto> LeaveBalances { get; set; }
    }

    /// <summary>
    /// One change of a leave balance.
    /// </summary>
    public class LeaveBalanceMutationDto
    {
        public DateTime Date { get; set; }
        public decimal Hours { get; set; }
        public string Reason { get; set; }
    }
}
