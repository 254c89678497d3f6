/*
 * Holds one schedule day's label and its shift view models. The list starts empty, and only
 * replacing the whole list raises a change notice; adding items does not.
 */
using System.Collections.Generic;

namespace Dalmedor.ViewModels
{
    public class ScheduleDayViewModel : ViewModelBase
    {
        private string formattedDay;
        private List<ShiftViewModel> shifts;

        public ScheduleDayViewModel()
        {
            Shifts = new List<ShiftViewModel>();
        }

        public string FormattedDay
        {
            get { return formattedDay; }
            set { SetProperty(ref formattedDay, value); }
        }

        public List<ShiftViewModel> Shifts
        {
            get { return shifts; }
            set { SetProperty(ref shifts, value); }
        }
    }
}
