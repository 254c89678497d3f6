/*
 * Holds one day of the availability week: its display label and the availabilities that fall on
 * it, filled in by AvailabilityPageViewModel.
 */
using Dalmedor.Data;
using System.Collections.Generic;

namespace Dalmedor.ViewModels
{
    public class AvailabilityDayViewModel : ViewModelBase
    {
        public AvailabilityDayViewModel()
        {
            this.Availabilities = new List<Availability>();
        }

        private string formattedDay;
        public string FormattedDay { get => formattedDay; set => SetProperty(ref formattedDay, value); }

        private List<Availability> availabilities;
        public List<Availability> Availabilities { get => availabilities; set => SetProperty(ref availabilities, value); }
    }
}
