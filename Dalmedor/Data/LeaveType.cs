namespace Dalmedor.Data
{
    /// <summary>
    /// A kind of leave, e.g. holiday.
    /// </summary>
    public class LeaveType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
