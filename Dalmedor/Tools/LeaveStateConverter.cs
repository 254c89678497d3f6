/*
 * Maps a leave state string to a LeaveState that holds the raw value and its Dutch label. Only the
 * four exact, case-sensitive states handled below produce a result.
 */
namespace Dalmedor.Tools
{
    public static class LeaveStateConverter
    {
        public static LeaveState Convert(string state)
        {
            var leave = new LeaveState
            {
                Type = state
            };

            switch (state)
            {
                case "Awaiting":
                    leave.Translation = "Wachten op goedkeuring";
                    break;

                case "Declined":
                    leave.Translation = "Afgekeurd";
                    break;

                case "InProgress":
                    leave.Translation = "In behandeling";
                    break;

                case "Confirmed":
                    leave.Translation = "Goedgekeurd";
                    break;

                // Unknown, differently cased or null states return null, so callers must check the
                // result.
                default:
                    return null;
            }

            return leave;
        }
    }
}
