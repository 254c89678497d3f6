using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of a leave balance of one customer.
    /// </summary>
    public class LeaveBalance
    {
        public string Type { get; set; }
        public string TypeName { get; set; }
        public decimal CurrentBalance { get; set; }
        public List<LeaveBalanceMutationDto> LeaveBalances { get; set; }
        public string CustomerName { get; set; }
        public bool IsFirstOfCustomer { get; set; }
        public bool UserHasMultipleCustomers { get; set; }

        /// <summary>
        /// The customer's name is shown above its first balance only when there is more than one
        /// customer.
        /// </summary>
        public bool IsFirstOfCustomerAndUserHasMultipleCustomers => IsFirstOfCustomer && UserHasMultipleCustomers;
    }
}
