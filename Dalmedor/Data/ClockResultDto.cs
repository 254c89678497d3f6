/*
 * Reports a clock action's success and message, an optional date, and the IsInClock flag.
 */
using System;

namespace Dalmedor.Data
{
    public class ClockResultDto
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public DateTime? Date { get; set; }

        public bool IsInClock { get; set; }
    }
}
