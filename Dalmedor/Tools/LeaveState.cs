/*
 * Pairs a raw leave state value with its display text from LeaveStateConverter.
 */
namespace Dalmedor.Tools
{
    public class LeaveState
    {
        public string Type { get; set; }
        public string Translation { get; set; }
    }
}
