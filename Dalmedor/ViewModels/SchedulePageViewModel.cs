/*
 * Shows one schedule week: OnNavigatedTo reads a "date" parameter, and UpdateSchedule fetches that
 * week from App.DalmedorProxy and fills in the week number, date range, days and confirmation
 * state. Moving between weeks doesn't reload in place; it navigates to a fresh SchedulePage with a
 * start date seven days earlier or later. Confirming the schedule or the remarks posts for the
 * week's Monday and then reloads. IsLoading and EnableConfirmationActions act as shared gates: the
 * week buttons ignore presses while loading, and confirming is refused until a load has enabled
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Plugin.Connectivity;
using Dalmedor.Data;
using Dalmedor.Tools;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalmedor.ViewModels
{
    public class SchedulePageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPageDialogService dialogService;
        private int weekNumber;
        private DateTime startDate;
        private bool enableConfirmationActions = false; // is false until the schedule object is retrieved from the server
        private bool isConfirmed;
        private bool hasUnconfirmedRemarks;
        private List<EmptyVacancyRemarkDto> emptyVacancyRemarks;
        private string dateRange;
        private ObservableCollection<ScheduleDayViewModel> days;
        /// <summary>
        /// Starts true, so the week buttons do nothing until a load ends; it stays true if
        /// OnNavigatedTo receives no date.
        /// </summary>
        private bool isLoading = true;

        public SchedulePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            PreviousWeekCommand = new DelegateCommand(PreviousWeek);
            NextWeekCommand = new DelegateCommand(NextWeek);
            ConfirmScheduleCommand = new DelegateCommand(ConfirmSchedule);
            ConfirmEmptyVacancyRemarksCommand = new DelegateCommand(ConfirmEmptyVacancyRemarks);
            ShiftTappedCommand = new DelegateCommand<ShiftViewModel>(ShiftTapped);
        }

        public int WeekNumber
        {
            get { return weekNumber; }
            set { SetProperty(ref weekNumber, value); }
        }

        /// <summary>
        /// Set from the loaded schedule, or to the requested date when loading fails. Week moves,
        /// confirmations and reloads all start from this value.
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        public bool EnableConfirmationActions
        {
            get { return enableConfirmationActions; }
            set { SetProperty(ref enableConfirmationActions, value); }
        }

        public bool IsConfirmed
        {
            get { return isConfirmed; }
            set { SetProperty(ref isConfirmed, value); }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        /// <summary>
        /// Gates ConfirmEmptyVacancyRemarks and is set from each loaded schedule.
        /// </summary>
        public bool HasUnconfirmedRemarks
        {
            get { return hasUnconfirmedRemarks; }
            set { SetProperty(ref hasUnconfirmedRemarks, value); }
        }

        public List<EmptyVacancyRemarkDto> EmptyVacancyRemarks
        {
            get { return emptyVacancyRemarks; }
            set { SetProperty(ref emptyVacancyRemarks, value); }
        }

        public string DateRange
        {
            get { return dateRange; }
            set { SetProperty(ref dateRange, value); }
        }

        public ObservableCollection<ScheduleDayViewModel> Days
        {
            get { return days; }
            set { SetProperty(ref days, value); }
        }

        /// <summary>
        /// Without a "date" parameter nothing loads. The value may be a DateTime or a string; a
        /// string must parse with DateTime.Parse under the current culture, or this method throws.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters == null || !parameters.ContainsKey("date"))
            {
                return;
            }

            if (parameters["date"] is DateTime)
            {
                UpdateSchedule((DateTime)parameters["date"]);
            }
            else
            {
                UpdateSchedule(DateTime.Parse((string)parameters["date"]));
            }
        }

        public DelegateCommand PreviousWeekCommand { get; private set; }

        private async void PreviousWeek()
        {
            // Week buttons can be pressed early by users, but should not navigate
            if (IsLoading)
            {
                return;
            }

            // The target is StartDate minus seven days, so a Monday start leads to the previous
            // Monday. The new page's load then sets its own StartDate from the server.
            var navParam = new NavigationParameters
            {
                { "date", StartDate.AddDays(-7) },
            };

            // An absolute route rebuilds the navigation stack from the master-detail root, so week
            // pages don't pile up on the back stack.
            await navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/SchedulePage", navParam);
        }

        public DelegateCommand NextWeekCommand { get; private set; }

        private async void NextWeek()
        {
            // Week buttons can be pressed early by users, but should not navigate
            if (IsLoading)
            {
                return;
            }

            var navParam = new NavigationParameters
            {
                { "date", StartDate.AddDays(7) },
            };

            // Same absolute route as PreviousWeek, but seven days later.
            await navigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/SchedulePage", navParam);
        }

        public DelegateCommand<ShiftViewModel> ShiftTappedCommand { get; private set; }

        /// <summary>
        /// Passes the tapped shift under "Shift". ShiftPageViewModel has a matching Shift property,
        /// which Prism's auto-initialize fills from this parameter.
        /// </summary>
        private async void ShiftTapped(ShiftViewModel shift)
        {
            var navParam = new NavigationParameters
            {
                { "Shift", shift },
            };

            await navigationService.NavigateAsync("ShiftPage", navParam);
        }

        public DelegateCommand ConfirmScheduleCommand { get; private set; }

        private async void ConfirmSchedule()
        {
            // Refused until a load has enabled confirmation. When offline, the method returns
            // silently and shows the user no message.
            if (!EnableConfirmationActions)
            {
                return;
            }

            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
            {
                Debug.WriteLine("not connected to network");
                return;
            }

            // Confirms by the week's Monday, then reloads StartDate so the new status appears.
            var mondayInCurrentWeek = GetMondayInCurrentWeek();
            await App.DalmedorProxy.ConfirmScheduleAsync(mondayInCurrentWeek);

            UpdateSchedule(StartDate);
        }

        public DelegateCommand ConfirmEmptyVacancyRemarksCommand { get; private set; }

        private async void ConfirmEmptyVacancyRemarks()
        {
            // Refused when the loaded schedule had no unconfirmed remarks.
            if (!HasUnconfirmedRemarks)
            {
                return;
            }

            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
            {
                Debug.WriteLine("not connected to network");
                return;
            }

            var mondayInCurrentWeek = GetMondayInCurrentWeek();
            
            // A failed call is only reported; the reload below runs either way.
            try
            {
                await App.DalmedorProxy.ConfirmRemarksAsync(mondayInCurrentWeek);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Reload to show the new status
            UpdateSchedule(StartDate);
        }

        /// <summary>
        /// Each load first sets IsLoading and disables confirmation, so no week move or confirm can
        /// run during the fetch.
        /// </summary>
        private async void UpdateSchedule(DateTime date)
        {
            try
            {
                IsLoading = true;
                EnableConfirmationActions = false;
                
                // When offline, the method returns here with IsLoading still true and confirmation
                // disabled, so the week buttons stay inert until a later load ends.
                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                {
                    Debug.WriteLine("not connected to network");
                    return;
                }

                var schedule = await App.DalmedorProxy.GetScheduleAsync(date);
                if (schedule == null)
                {
                    // A failed load ends loading on the asked date, so the week buttons can move
                    // from it, and tells the user.
                    StartDate = date;
                    IsLoading = false;
                    await dialogService.DisplayAlertAsync("Fout opgetreden", "Het rooster kon niet worden geladen. Probeer het nogmaals.", "Ok");
                    return;
                }

                // StartDate takes the server's week start, not the requested date, so later week
                // moves and Monday lookups use that start.
                StartDate = schedule.StartDate;
                WeekNumber = schedule.WeekNumber;
                IsConfirmed = schedule.IsConfirmed;
                HasUnconfirmedRemarks = schedule.HasUnconfirmedRemarks;
                EmptyVacancyRemarks = schedule.EmptyVacancyRemarks;
                // The range covers seven days, from StartDate through StartDate plus six, so a
                // Monday start ends on the Sunday.
                DateRange = DateFormatter.GetFullDateAsShortAsPossible(schedule.StartDate, schedule.StartDate.AddDays(6));
                // A new collection replaces Days, so the view gets a single change notice.
                Days = new ObservableCollection<ScheduleDayViewModel>(schedule.Days);
                // Loading ends before confirmation is enabled.
                IsLoading = false;

                // Disable confirmation when:
                //  week is confirmed
                //  week is not in visible period
                EnableConfirmationActions = schedule.CanBeConfirmed && !schedule.IsConfirmed;
            }
            catch (Exception ex)
            {
                // An exception is only reported. Flags set before it keep their values, so
                // IsLoading can remain true.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Only a Sunday start moves forward one day: a Sunday gives the next Monday, and any other
        /// weekday, including Monday, is returned unchanged.
        /// </summary>
        private DateTime GetMondayInCurrentWeek()
        {
            return StartDate.DayOfWeek == DayOfWeek.Sunday ? StartDate.AddDays(1) : StartDate;
        }
    }
}
