using System;

namespace Dalmedor.Data
{
    /// <summary>
    /// A message sent to the employee.
    /// </summary>
    public class NotificationDto
    {
        public int Id { get; set; }
        public string Header { get; set; }
        public string Body { get; set; }
        public string CustomerName { get; set; }
        public DateTime DateCreated { get; set; }
        public bool HasBeenViewed { get; set; }

        /// <summary>
        /// The header on one line: each line break becomes a space.
        /// </summary>
        public string HeaderWithoutLinebreaks => Header?.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
    }
}
