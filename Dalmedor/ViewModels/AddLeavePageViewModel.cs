/*
 * Collects a leave request for one customer and submits it through App.DalmedorProxy. Choosing a
 * customer loads that customer's leave info and leave types, then selects the current tab, which
 * rebuilds the hour rows: one row for part-of-day or full-day leave, or one row per week from the
 * server breakdown for multiple days. Changing a time, or the date range through
 * DateRangeChangedCommand, refreshes the weekly rows and whether hours are shown. AddLeave
 * validates, turns the chosen tab and rows into leave periods, and goes back only when the server
 * returns no negative message. leaveAdded then decides whether OnNavigatedFrom adds the
 * donotreload flag.
 */
using Dalmedor.Data;
using Microsoft.AppCenter.Crashes;
using Prism.Common;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Dalmedor.ViewModels
{
    public class AddLeavePageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPageDialogService dialogService;
        /// <summary>
        /// Shown in the reason field while it is empty; ReasonFocused clears it, ReasonCompleted
        /// puts it back, and AddLeave sends null in its place.
        /// </summary>
        private const string REASONPLACEHOLDERTEXT = "Reden van verlof";
        /// <summary>
        /// Standard TimeSpan constant format, so 8 hours is sent as "08:00:00" and 8.5 hours as
        /// "08:30:00".
        /// </summary>
        private const string TIMESPANTIMEFORMAT = "c";
        /// <summary>
        /// Resolved from SelectedCustomerName by SetSelectedCustomer; its Id keys the leave-info,
        /// breakdown and submit calls.
        /// </summary>
        private CustomerDto selectedCustomer;
        /// <summary>
        /// Set from SelectedLeaveTypeName; null when no type name matches, which validation rejects
        /// whenever the customer has leave types.
        /// </summary>
        private LeaveType selectedLeaveType;
        /// <summary>
        /// Set only after a successful submit, so OnNavigatedFrom then leaves out the donotreload
        /// flag.
        /// </summary>
        private bool leaveAdded = false;

        public AddLeavePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.ReasonFocusedCommand = new DelegateCommand(this.ReasonFocused);
            this.ReasonCompletedCommand = new DelegateCommand(this.ReasonCompleted);
            this.SelectTabCommand = new DelegateCommand<string>(this.SelectTab);
            this.DateRangeChangedCommand = new DelegateCommand(this.DateRangeChanged);
            this.AddLeaveCommand = new DelegateCommand(this.AddLeave);
            // Defaults to tomorrow through the day after, 08:00 to 17:00. Setting the times
            // already runs DateRangeChanged; with no tab chosen and no leave info loaded, that
            // only sets ShowHours to false.
            this.FromDate = DateTime.Today.AddDays(1);
            this.ToDate = DateTime.Today.AddDays(2);
            this.FromTime = TimeSpan.FromHours(8);
            this.ToTime = TimeSpan.FromHours(17);
        }

        /// <summary>
        /// Takes the separator from the current culture, so the example reads 3,5 where the
        /// culture's decimal separator is a comma.
        /// </summary>
        public string DecimalSeparatorText => $"Aantal uur moet een heel of decimaal cijfer zijn (bijv. 4 of 3{Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator}5).";

        #region Properties

        private LeaveTemplateEnum leaveTemplate;
        public LeaveTemplateEnum LeaveTemplate { get => leaveTemplate; set => SetProperty(ref leaveTemplate, value); }

        private List<CustomerDto> customers;
        public List<CustomerDto> Customers { get => customers; set => SetProperty(ref customers, value); }

        private List<string> customerNames;
        public List<string> CustomerNames { get => customerNames; set => SetProperty(ref customerNames, value); }

        private AddLeaveInfoDto addLeaveInfo;
        public AddLeaveInfoDto AddLeaveInfo { get => addLeaveInfo; set => SetProperty(ref addLeaveInfo, value); }

        private List<string> leaveTypeNames;
        public List<string> LeaveTypeNames { get => leaveTypeNames; set => SetProperty(ref leaveTypeNames, value); }

        private string selectedCustomerName;
        public string SelectedCustomerName
        {
            get => selectedCustomerName;
            set
            {
                SetProperty(ref selectedCustomerName, value);
                // The returned task is not awaited, so the setter returns before the customer's
                // leave info has loaded.
                SetSelectedCustomer();
            }
        }

        private string selectedLeaveTypeName;
        public string SelectedLeaveTypeName
        {
            get => selectedLeaveTypeName;
            set
            {
                SetProperty(ref selectedLeaveTypeName, value);
                // Recomputes ShowHours as well, since a type listed in NetToZeroLeaveTypeIds hides
                // the hour fields.
                SetSelectedLeaveType();
            }
        }

        private DateTime fromDate;
        /// <summary>
        /// Unlike the time setters, changing a date does not refresh the rows by itself; that goes
        /// through DateRangeChangedCommand.
        /// </summary>
        public DateTime FromDate { get => fromDate; set => SetProperty(ref fromDate, value); }

        private TimeSpan fromTime;
        public TimeSpan FromTime
        {
            get => fromTime;
            set
            {
                SetProperty(ref fromTime, value);
                // Each time change refreshes the weekly rows while the multiple-days tab is
                // active.
                this.DateRangeChanged();
            }
        }

        private DateTime toDate;
        public DateTime ToDate { get => toDate; set => SetProperty(ref toDate, value); }

        private TimeSpan toTime;
        public TimeSpan ToTime
        {
            get => toTime;
            set
            {
                SetProperty(ref toTime, value);
                this.DateRangeChanged();
            }
        }

        private string reason;
        public string Reason { get => reason; set => SetProperty(ref reason, value); }

        private bool showEndDate;
        public bool ShowEndDate { get => showEndDate; set => SetProperty(ref showEndDate, value); }

        private bool showTimes;
        public bool ShowTimes { get => showTimes; set => SetProperty(ref showTimes, value); }

        private bool showHours;
        public bool ShowHours { get => showHours; set => SetProperty(ref showHours, value); }

        private bool showCustomerSelect;
        public bool ShowCustomerSelect { get => showCustomerSelect; set => SetProperty(ref showCustomerSelect, value); }

        private bool showLeaveTypeSelect;
        public bool ShowLeaveTypeSelect { get => showLeaveTypeSelect; set => SetProperty(ref showLeaveTypeSelect, value); }

        private ObservableCollection<LeaveWeekHour> hours;
        /// <summary>
        /// Hour rows typed by the user; AddLeave reads only the first row for single-day leave and
        /// every row for multiple days.
        /// </summary>
        public ObservableCollection<LeaveWeekHour> Hours { get => hours; set => SetProperty(ref hours, value); }
        #endregion

        public DelegateCommand DateRangeChangedCommand { get; set; }
        private void DateRangeChanged()
        {
            // Not a tab switch, so on single-day tabs the typed hours row is kept and only its
            // visibility is recomputed.
            this.SetHourFields(isTabSwitch: false);
        }

        public DelegateCommand ReasonFocusedCommand { get; set; }
        private void ReasonFocused()
        {
            // Clears only the placeholder, leaving a typed reason in place.
            if (this.Reason == REASONPLACEHOLDERTEXT)
            {
                this.Reason = "";
            }
        }

        public DelegateCommand ReasonCompletedCommand { get; set; }
        private void ReasonCompleted()
        {
            // Blank or whitespace-only input restores the placeholder, which AddLeave later maps
            // to null.
            if (string.IsNullOrWhiteSpace(this.Reason))
            {
                this.Reason = REASONPLACEHOLDERTEXT;
            }
        }

        #region Tabs

        /// <summary>
        /// After SetSelectedTab handles a known template, exactly one of these three flags is true;
        /// AddLeave and the validation branch on them.
        /// </summary>
        private bool isPartOfDayTemplate;
        public bool IsPartOfDayTemplate { get => isPartOfDayTemplate; set => SetProperty(ref isPartOfDayTemplate, value); }

        private bool isFullDayTemplate;
        public bool IsFullDayTemplate { get => isFullDayTemplate; set => SetProperty(ref isFullDayTemplate, value); }

        private bool isMultipleDaysTemplate;
        public bool IsMultipleDaysTemplate { get => isMultipleDaysTemplate; set => SetProperty(ref isMultipleDaysTemplate, value); }

        public DelegateCommand<string> SelectTabCommand { get; private set; }
        async void SelectTab(string template)
        {
            // Enum.Parse throws for a name that is not a LeaveTemplateEnum member, so the command
            // parameter must match a member name exactly, e.g. "PartOfDay".
            LeaveTemplate = (LeaveTemplateEnum)Enum.Parse(typeof(LeaveTemplateEnum), template);
            await SetSelectedTab(LeaveTemplate);
        }

        /// <summary>
        /// Blocks a second submit while one is awaiting the dialog or the server; AddLeave clears
        /// it on every path past its guard.
        /// </summary>
        private bool isSubmitted = false;
        public bool IsSubmitted { get => isSubmitted; set => SetProperty(ref isSubmitted, value); }

        #endregion

        #region Commands

        public DelegateCommand AddLeaveCommand { get; private set; }
        private async void AddLeave()
        {
            try
            {
                if (IsSubmitted)
                    return;

                IsSubmitted = true;

                // Checks run before anything is built, and only the first failing check's message
                // is shown.
                var validationMessage = this.GetValidationMessage();
                if (validationMessage != null)
                {
                    await dialogService.DisplayAlertAsync("Validatiefout", validationMessage, "Ok");
                    IsSubmitted = false;
                    return;
                }

                string reason = Reason;
                // The placeholder counts as no reason.
                if (Reason == REASONPLACEHOLDERTEXT)
                    reason = null;

                var addLeaveDto = new AddLeaveDto();
                addLeaveDto.LeaveTypeId = selectedLeaveType?.Id;
                addLeaveDto.Reason = reason;

                if (IsPartOfDayTemplate || IsFullDayTemplate)
                {
                    // Stays 0 unless net hours are shown and the selected type is not in
                    // NetToZeroLeaveTypeIds; with no type selected the lookup uses id 0.
                    decimal netHours = default;
                    if (AddLeaveInfo.ViewNetHoursField)
                    {
                        if (AddLeaveInfo.NetToZeroLeaveTypeIds == null || !AddLeaveInfo.NetToZeroLeaveTypeIds.Contains(selectedLeaveType?.Id ?? 0))
                            netHours = Hours.First().DurationDecimal;
                    }

                    // Only the first hour row is used, because single-day tabs hold the one row
                    // SetHourFields builds on a tab switch.
                    addLeaveDto.LeaveTemplateId = (int)(IsPartOfDayTemplate ? LeaveTemplateEnum.PartOfDay : LeaveTemplateEnum.FullDay);
                    var leavePeriod = new LeavePeriod
                    {
                        StartDate = FromDate,
                        FromTime = FromTime.ToString(TIMESPANTIMEFORMAT),
                        ToTime = ToTime.ToString(TIMESPANTIMEFORMAT),
                        NetHours = netHours,
                        WeekNumber = 1
                    };
                    // Full-day leave ignores the chosen times: FromTime becomes "00:00:00" while
                    // ToTime and EndDate stay null, so a 08:00–17:00 selection is not sent.
                    if (IsFullDayTemplate)
                    {
                        leavePeriod.FromTime = TimeSpan.Zero.ToString(TIMESPANTIMEFORMAT);
                        leavePeriod.EndDate = null;
                        leavePeriod.ToTime = null;
                    }
                    addLeaveDto.LeavePeriods = new List<LeavePeriod> { leavePeriod };
                }
                else if (IsMultipleDaysTemplate)
                {
                    addLeaveDto.LeaveTemplateId = (int)LeaveTemplateEnum.MultipleDays;
                    // One period per weekly row. Times are the time of day of each row's bounds,
                    // so a StartDate at 08:30 gives "08:30:00", and WeekNumber is the 1-based
                    // position, so the third row becomes week 3.
                    addLeaveDto.LeavePeriods = Hours.Select(h => new LeavePeriod
                    {
                        StartDate = h.StartDate,
                        EndDate = h.EndDate,
                        FromTime = (h.StartDate - h.StartDate.Date).ToString(TIMESPANTIMEFORMAT),
                        ToTime = (h.EndDate - h.EndDate.Date).ToString(TIMESPANTIMEFORMAT),
                        WeekNumber = Hours.IndexOf(h)+1,
                        NetHours = h.DurationDecimal
                    }).ToList();
                }

                // selectedCustomer is non-null here because validation already returned for a
                // missing customer.
                var result = await App.DalmedorProxy.AddLeaveAsync(selectedCustomer.Id, addLeaveDto);

                // A single message of any of these types counts as failure, even beside positive
                // messages; Warning is included, so a warning also keeps the user on the page.
                var negativeStatusTypes = new List<StatusMessageType>
                {
                    StatusMessageType.Error,
                    StatusMessageType.NotOk,
                    StatusMessageType.SystemError,
                    StatusMessageType.Warning
                };

                if (result.Messages.Any(m => negativeStatusTypes.Contains(m.Type)))
                {
                    string title = "Opgetreden fouten";
                    // A server-side input validation failure gets the same title as the local
                    // validation dialog.
                    if (result.InputValidationFailed)
                        title = "Validatiefout";
                    await dialogService.DisplayAlertAsync(title, result.MessagesJoined, "Ok");
                }
                else
                {
                    // Set before going back so OnNavigatedFrom sees it and does not add
                    // donotreload.
                    leaveAdded = true;
                    await navigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only reported to App Center; no dialog is shown and the page
                // stays open for another try.
                Crashes.TrackError(ex);
            }
            // Reached after success, server errors and exceptions alike, re-enabling the submit.
            IsSubmitted = false;
        }

        #endregion

        #region Nav methods

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // The tab flags themselves are set only once SetSelectedCustomer calls SetSelectedTab
            // with this template.
            this.Reason = REASONPLACEHOLDERTEXT;
            this.LeaveTemplate = LeaveTemplateEnum.FullDay;

            // A null customer list skips the selection below, leaving the tab flags and leave info
            // unset.
            this.Customers = await App.DalmedorProxy.GetCustomersAsync();
            if (this.Customers != null)
            {
                this.CustomerNames = this.Customers.Select(c => c.Name).ToList();
                // An empty list selects no customer, which validation then reports.
                this.SelectedCustomerName = this.Customers.FirstOrDefault()?.Name;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Adds donotreload only when it is not already present and no leave was added;
            // AvailabilityPageViewModel.OnNavigatedTo looks for this key to skip reloading.
            if (!parameters.ContainsKey("donotreload") && leaveAdded == false)
            {
                parameters.Add("donotreload", true);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resolves selectedCustomer, refreshes the tab, then loads that customer's leave info.
        /// With exactly one customer it is taken whatever the name and the picker is hidden;
        /// otherwise the name is matched, giving null when nothing matches. Always returns true.
        /// </summary>
        private async Task<bool> SetSelectedCustomer()
        {
            if (Customers.Count == 1)
            {
                selectedCustomer = Customers.FirstOrDefault();
                ShowCustomerSelect = false;
            }
            else
            {
                selectedCustomer = Customers.FirstOrDefault(c => c.Name == SelectedCustomerName);
                ShowCustomerSelect = true;
            }
            // Runs before the new leave info arrives, so its hour-visibility pass sees the
            // previous AddLeaveInfo or none; resetting SelectedLeaveTypeName below recomputes it.
            await this.SetSelectedTab(LeaveTemplate);

            if (selectedCustomer != null)
            {
                try
                {
                    AddLeaveInfo = await App.DalmedorProxy.GetAddLeaveInfoAsync(selectedCustomer.Id);
                    LeaveTypeNames = AddLeaveInfo.LeaveTypes?.Select(l => l.Name).ToList();
                    ShowLeaveTypeSelect = AddLeaveInfo.LeaveTypes.Any();
                    ShowHours = AddLeaveInfo.ViewNetHoursField;

                    // Clears any type chosen for the previous customer; the setter runs
                    // SetSelectedLeaveType, which recomputes ShowHours with no type selected.
                    SelectedLeaveTypeName = null;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the tab flags and which fields show: full day shows neither end date nor times,
        /// part of day shows times only, multiple days shows both. It then rebuilds the hour rows
        /// as a tab switch and always returns true.
        /// </summary>
        private async Task<bool> SetSelectedTab(LeaveTemplateEnum template)
        {
            switch (template)
            {
                case LeaveTemplateEnum.FullDay:
                    IsPartOfDayTemplate = false;
                    IsFullDayTemplate = true;
                    IsMultipleDaysTemplate = false;
                    ShowEndDate = false;
                    ShowTimes = false;

                    break;
                case LeaveTemplateEnum.MultipleDays:
                    IsPartOfDayTemplate = false;
                    IsFullDayTemplate = false;
                    IsMultipleDaysTemplate = true;
                    ShowEndDate = true;
                    ShowTimes = true;

                    break;
                case LeaveTemplateEnum.PartOfDay:
                    IsPartOfDayTemplate = true;
                    IsFullDayTemplate = false;
                    IsMultipleDaysTemplate = false;
                    ShowEndDate = false;
                    ShowTimes = true;

                    break;
            }

            await this.SetHourFields(isTabSwitch: true);
            return true;
        }

        private void SetSelectedLeaveType()
        {
            // SingleOrDefault throws when two leave types share the name; no match gives null.
            selectedLeaveType = AddLeaveInfo.LeaveTypes.SingleOrDefault(l => l.Name == SelectedLeaveTypeName);
            this.SetVisibilityOfHoursFields();
        }

        private void SetVisibilityOfHoursFields()
        {
            bool showHours = false;
            if (AddLeaveInfo != null && AddLeaveInfo.ViewNetHoursField)
            {
                var selectedLeaveType = AddLeaveInfo.LeaveTypes.SingleOrDefault(l => l.Name == SelectedLeaveTypeName);
                // Hours show when no type is selected, no net-to-zero list exists, or the selected
                // type is not on it. Example: with type id 5 selected and 5 listed, ShowHours
                // becomes false.
                if (selectedLeaveType == null || AddLeaveInfo.NetToZeroLeaveTypeIds == null || (selectedLeaveType != null && !AddLeaveInfo.NetToZeroLeaveTypeIds.Contains(selectedLeaveType.Id)))
                {
                    showHours = true;
                }
            }
            ShowHours = showHours;
        }

        /// <summary>
        /// Show hour fields in case of multiple days template (handles tab switching → update fields or not)
        /// </summary>
        private async Task<bool> SetHourFields(bool isTabSwitch)
        {
            // Visibility is recomputed on every call, tab switch or not.
            this.SetVisibilityOfHoursFields();

            if (IsMultipleDaysTemplate)
            {
                // Each bound joins a date with its time, e.g. FromDate at 08:00 and ToDate at
                // 17:00.
                var startDate = FromDate.Add(FromTime);
                var endDate = ToDate.Add(ToTime);

                // Without a customer the rows stay as they were, since there is no id to request a
                // breakdown for.
                if (selectedCustomer == null)
                    return true;

                // Emptied first, so a failed breakdown leaves no weeks of earlier dates to send.
                Hours = new ObservableCollection<LeaveWeekHour>();
                try
                {
                    // Gives one row per returned week; each starts with an empty Duration for the
                    // user to fill and keeps that week's own start and end, which AddLeave sends
                    // as the week's period. A null breakdown leaves the list empty.
                    var addLeaveInfoBreakdown = await App.DalmedorProxy.GetAddLeaveInfoBreakdownAsync(selectedCustomer.Id, startDate, endDate);
                    if (addLeaveInfoBreakdown != null)
                    {
                        Hours = new ObservableCollection<LeaveWeekHour>(addLeaveInfoBreakdown.Select(b => new LeaveWeekHour
                        {
                            Duration = string.Empty,
                            Label = $"Aantal uur week {b.WeekNumber}",
                            StartDate = b.StartDate,
                            EndDate = b.EndDate
                        }));
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            else if (isTabSwitch)
            {
                // Only on a tab switch, so date or time changes on single-day tabs keep what was
                // typed; the row carries no dates because AddLeave takes them from FromDate.
                Hours = new ObservableCollection<LeaveWeekHour>
                {
                    new LeaveWeekHour
                    {
                        Duration = string.Empty,
                        Label = "Aantal uur"
                    }
                };
            }

            return true;
        }

        /// <summary>
        /// Returns the first failing check's message, or null when the form may be submitted; the
        /// checks run in order: customer, leave info, leave type, times, hours.
        /// </summary>
        private string GetValidationMessage()
        {
            if (this.selectedCustomer == null)
                return "Selecteer een werkgever.";

            if (AddLeaveInfo == null)
                return "Vereiste verlofinformatie niet geladen.";

            // A customer without leave types needs no type selected.
            if (AddLeaveInfo.LeaveTypes.Any() && this.selectedLeaveType == null)
                return "Selecteer een verlofsoort.";

            // Equal times are allowed for full-day leave, which does not send the chosen times.
            if (this.FromTime == this.ToTime)
            {
                if (this.IsPartOfDayTemplate || this.IsMultipleDaysTemplate)
                    return "Start- en eindtijd mogen niet hetzelfde zijn.";
            }

            // Hour checks apply only while the hour fields are visible, so hidden rows are never
            // validated.
            if (this.ShowHours)
            {
                string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                Regex hoursRegex;
                // Only the current culture's separator is accepted: with "." the pattern takes
                // "4", "3.5" and ".5" but rejects "3." and "3,5".
                if (decimalSeparator == ".")
                    hoursRegex = new Regex(@"^\d*\.?\d+$");
                else
                    hoursRegex = new Regex(@"^\d*\,?\d+$");

                // Blank rows skip this format check and are left to the DurationDecimal checks
                // below.
                if (Hours.Any(h => !string.IsNullOrWhiteSpace(h.Duration) && !hoursRegex.IsMatch(h.Duration)))
                    return $"Aantal uur kan alleen een heel of decimaal cijfer zijn (bijvoorbeeld 4 of 3{decimalSeparator}5).";

                if (Hours.Any(h => h.DurationDecimal <= 0))
                    return $"Aantal uur dient meer dan 0 te zijn.";

                // The bound is inclusive: 168 passes, 168.5 fails.
                if (Hours.Any(h => h.DurationDecimal > 168))
                    return $"Aantal uur mag maximaal 168 zijn.";
            }

            return null;
        }

        #endregion
    }
}
