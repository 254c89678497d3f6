namespace Dalmedor.Data
{
    /// <summary>
    /// A way of requesting leave the customer allows.
    /// </summary>
    public class LeaveTemplate
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
