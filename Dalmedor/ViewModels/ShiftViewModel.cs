/*
 * Holds one shift's bindable data and builds display text from its times. Each stored property
 * raises a change notice through SetProperty. LongDate, Times, StartTime and EndTime are computed
 * on each read and raise no notice of their own, so a view sees new values only when it reads them
 * again.
 */
using System;
using Dalmedor.Helpers;

namespace Dalmedor.ViewModels
{
    public class ShiftViewModel : ViewModelBase
    {
        private string customer;
        private string team;
        private int teamId;
        private DateTime startDate;
        /// <summary>
        /// Null means the shift has no end time; Times and EndTime both handle that case.
        /// </summary>
        private DateTime? endDate;
        private string location;
        private string skills;
        private string remarks;
        private bool isFirstOfDay;
        private string formattedDay;
        private bool dayHasShifts;

        public string Customer
        {
            get { return customer; }
            set { SetProperty(ref customer, value); }
        }

        public string Team
        {
            get { return team; }
            set { SetProperty(ref team, value); }
        }

        public int TeamId
        {
            get { return teamId; }
            set { SetProperty(ref teamId, value); }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        public  DateTime? EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        public string Location
        {
            get { return location; }
            set { SetProperty(ref location, value); }
        }

        public string Skills
        {
            get { return skills; }
            set { SetProperty(ref skills, value); }
        }

        public string Remarks
        {
            get { return remarks; }
            set { SetProperty(ref remarks, value); }
        }

        public bool IsFirstOfDay
        {
            get { return isFirstOfDay; }
            set { SetProperty(ref isFirstOfDay, value); }
        }

        public string FormattedDay
        {
            get { return formattedDay; }
            set { SetProperty(ref formattedDay, value); }
        }

        public bool DayHasShifts
        {
            get { return dayHasShifts; }
            set { SetProperty(ref dayHasShifts, value); }
        }
        
        public string LongDate
        {
            get
            {
                // The year is added only when it differs from the current year. After that, the
                // first letter is upper-cased, because weekday names can start in lowercase in
                // Dutch cultures.
                var text = $"{StartDate:dddd d MMMM}";

                if (DateTime.Today.Year != StartDate.Year)
                {
                    text += $" {StartDate.Year}";
                }

                return StringHelpers.FirstLetterToUpper(text);
            }
        }

        public string Times
        {
            get
            {
                // Without an end time the text reads "Vanaf 08:00"; with one it reads "08:00 -
                // 16:30".
                return EndDate == null
                    ? $"Vanaf {StartTime}"
                    : $"{StartTime} - {EndTime}";
            }
        }

        public string StartTime => $"{StartDate:HH:mm}";

        /// <summary>
        /// Returns an empty string instead of a time when EndDate is null.
        /// </summary>
        public string EndTime => EndDate == null ? string.Empty : $"{EndDate.Value:HH:mm}";
    }
}
