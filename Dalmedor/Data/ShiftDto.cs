using System;
using System.Collections.Generic;

namespace Dalmedor.Data
{
    /// <summary>
    /// A planned shift; To is null for a shift without an end.
    /// </summary>
    public class ShiftDto
    {
        public string CustomerName { get; set; }
        public string TeamName { get; set; }
        public int TeamId { get; set; }
        public DateTime From { get; set; }
        public DateTime? To { get; set; }
        public string Remarks { get; set; }
        public List<string> Skills { get; set; }
        public string Location { get; set; }
    }
}
