/*
 * Shows one week of availability, seven days from the schedule's week start, for the week
 * containing aDayInTheWeek. OnNavigatedTo takes that day from the "date" parameter, as a DateTime
 * or a parseable string, or uses today, and loads the week unless "donotreload" is present.
 * Changing week and deleting an availability both navigate to this page again by absolute path
 * with a date, so the week reloads through a fresh navigation rather than in place. IsLoading
 * starts true and is cleared when a load finishes or fails, keeping the week buttons idle
 * meanwhile.
 */
using Dalmedor.Data;
using Dalmedor.Helpers;
using Dalmedor.Tools;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Dalmedor.ViewModels
{
    public class AvailabilityPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPageDialogService dialogService;

        /// <summary>
        /// Any day inside the week to show; moving it by 7 days selects the previous or next week.
        /// </summary>
        private DateTime aDayInTheWeek;
        /// <summary>
        /// Week start taken from the schedule; null until a load succeeds, and adding extra
        /// availability does nothing while it is null.
        /// </summary>
        private DateTime? weekStartDate;

        public AvailabilityPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            this.PreviousWeekCommand = new DelegateCommand(this.PreviousWeek);
            this.NextWeekCommand = new DelegateCommand(this.NextWeek);
            this.AddExtraAvailabilityCommand = new DelegateCommand(this.AddExtraAvailability);
            this.DeleteAvailabilityCommand = new DelegateCommand<Availability>(this.DeleteAvailability);
        }

        #region Properties

        /// <summary>
        /// Starts true so the week buttons do nothing before the first load completes.
        /// </summary>
        private bool isLoading = true;
        public bool IsLoading { get => isLoading; set => SetProperty(ref isLoading, value); }

        private int weekNumber;
        public int WeekNumber { get => weekNumber; set => SetProperty(ref weekNumber, value); }

        private string dateRange;
        public string DateRange { get => dateRange; set => SetProperty(ref dateRange, value); }

        private ObservableCollection<AvailabilityDayViewModel> days;
        public ObservableCollection<AvailabilityDayViewModel> Days { get => days; set => SetProperty(ref days, value); }

        #endregion

        #region Nav

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The date comes as a DateTime from this page's own navigation, or as a string parsed
            // with the current culture.
            if (parameters == null || !parameters.ContainsKey("date"))
                aDayInTheWeek = DateTime.Today;
            else if (parameters["date"] is DateTime)
                this.aDayInTheWeek = (DateTime)parameters["date"];
            else
                this.aDayInTheWeek = DateTime.Parse((string)parameters["date"]);

            // With donotreload the date is still taken, but nothing is fetched.
            if (parameters != null && parameters.ContainsKey("donotreload"))
                return;

            this.UpdateAvailabilities();
        }

        #endregion

        #region Commands

        public DelegateCommand PreviousWeekCommand { get; private set; }
        private async void PreviousWeek()
        {
            if(IsLoading)
                return;

            // Navigates to this same page by absolute path, building a fresh stack, rather than
            // reloading in place.
            var parameters = new NavigationParameters
            {
                { "date", this.aDayInTheWeek.AddDays(-7) }
            };
            await this.navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/AvailabilityPage", parameters);
        }

        public DelegateCommand NextWeekCommand { get; private set; }
        private async void NextWeek()
        {
            if(IsLoading)
                return;
                
            var parameters = new NavigationParameters
            {
                { "date", this.aDayInTheWeek.AddDays(7) }
            };
            await this.navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/AvailabilityPage", parameters);
        }

        public DelegateCommand AddExtraAvailabilityCommand { get; private set; }
        private async void AddExtraAvailability()
        {
            // Does nothing while offline where connectivity can be checked; on platforms without
            // that support it proceeds.
            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                return;

            if(!this.weekStartDate.HasValue)
                return;

            // Passes the week start, not the current day, to the next page.
            var parameters = new NavigationParameters
            {
                { "date", this.weekStartDate }
            };
            await this.navigationService.NavigateAsync("AddExtraAvailabilityPage", parameters);
        }

        public DelegateCommand<Availability> DeleteAvailabilityCommand { get; private set; }
        private async void DeleteAvailability(Availability availability)
        {
            // Non-deletable items are ignored before any dialog is shown.
            if(!availability.IsDeletable)
                return;

            var confirm = await dialogService.DisplayAlertAsync("Extra beschikbaarheid verwijderen?", "Weet je zeker dat je deze beschikbaarheid wilt verwijderen?", "Ja", "Nee");
            if(!confirm)
                return;

            // Checked after the confirmation, so while offline the dialog still shows but nothing
            // is deleted.
            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                return;

            // The delete's result is not inspected; the same week is then reloaded by navigating
            // to it with the current day.
            await App.DalmedorProxy.DeleteAvailabilityAsync(availability.Key);

            var parameters = new NavigationParameters
            {
                { "date", this.aDayInTheWeek }
            };
            await this.navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/AvailabilityPage", parameters);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fetches the schedule to fix the week start, number and range, then the week's
        /// availabilities, and buckets them into seven days by the date of From. Example: for a
        /// week starting on a Monday, index 2 is Wednesday and holds every availability whose From
        /// falls on that day.
        /// </summary>
        private async void UpdateAvailabilities()
        {
            try
            {
                IsLoading = true;

                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                    return;

                var schedule = await App.DalmedorProxy.GetScheduleAsync(this.aDayInTheWeek);

                this.weekStartDate = schedule.StartDate;
                this.WeekNumber = schedule.WeekNumber;
                // The range ends six days after the start, covering seven days inclusive.
                this.DateRange = DateFormatter.GetFullDateAsShortAsPossible(schedule.StartDate, schedule.StartDate.AddDays(6));
                var availabilityList = new List<AvailabilityDayViewModel>();
                var availabilities = await App.DalmedorProxy.GetAvailabilityAsync(this.aDayInTheWeek);
                for (int i = 0; i < 7; i++)
                {
                    var date = this.weekStartDate.Value.AddDays(i);
                    var day = new AvailabilityDayViewModel
                    {
                        FormattedDay = StringHelpers.FirstLetterToUpper(DateFormatter.AddYearIfDifferent("dddd d MMMM", date)),
                        Availabilities = availabilities.Where(a => a.From.Date == date).ToList()
                    };
                    availabilityList.Add(day);
                }

                // Assigned once after all seven days are built, so the view gets a single property
                // change.
                Days = new ObservableCollection<AvailabilityDayViewModel>(availabilityList);

                IsLoading = false;
            }
            catch (Exception ex)
            {
                // A failed schedule or availability request ends up here too, because its null
                // result is dereferenced above. The week navigation is freed so the user can try
                // again.
                Crashes.TrackError(ex);
                IsLoading = false;
                await dialogService.DisplayAlertAsync("Fout opgetreden", "De beschikbaarheid kon niet worden geladen. Probeer het nogmaals.", "Ok");
            }
        }

        #endregion
    }
}
