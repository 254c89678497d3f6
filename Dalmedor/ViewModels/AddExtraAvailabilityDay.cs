/*
 * One selectable day row for the extra availability page: a date and a selection flag, each
 * raising change notification through SetProperty for bound views.
 */
using System;

namespace Dalmedor.ViewModels
{
    public class AddExtraAvailabilityDay : ViewModelBase
    {
        #region -- Public properties --

        private DateTime date;
        public DateTime Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }

        #endregion
    }
}
