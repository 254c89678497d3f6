/*
 * Carries a leave request: template id, optional type id, reason and periods. The period list
 * starts empty, so periods can be added directly.
 */
using System.Collections.Generic;

namespace Dalmedor.Data
{
    public class AddLeaveDto
    {
        public AddLeaveDto()
        {
            LeavePeriods = new List<LeavePeriod>();
        }

        public int LeaveTemplateId { get; set; }

        public int? LeaveTypeId { get; set; }

        public string Reason { get; set; }

        public List<LeavePeriod> LeavePeriods { get; set; }
    }
}
