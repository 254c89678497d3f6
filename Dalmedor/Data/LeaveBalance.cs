namespace Dalmedor.Data
{
    /// <summary>
    /// Value composition of a leave balance of one customer.
    /// </summary>
    public class LeaveBalance : LeaveBalanceDto
    {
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
