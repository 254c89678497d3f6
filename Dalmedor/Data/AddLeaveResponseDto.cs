/*
 * Carries the outcome of adding leave: a validation flag, status messages that start as an empty
 * list, and a joined message text.
 */
using System.Collections.Generic;

namespace Dalmedor.Data
{
    public class AddLeaveResponseDto
    {
        public AddLeaveResponseDto()
        {
            Messages = new List<StatusMessage>();
        }

        public bool InputValidationFailed { get; set; }
        public List<StatusMessage> Messages { get; set; }
        public string MessagesJoined { get; set; }
    }
}
