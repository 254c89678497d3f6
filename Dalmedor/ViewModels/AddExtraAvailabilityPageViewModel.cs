/*
 * Lets the user pick days in one week and a time window, then registers extra availability for
 * each chosen day through the shared App.DalmedorProxy. OnNavigatedTo must run first: it reads the
 * week start from the "date" parameter, builds seven day rows and loads the time templates.
 * Choosing a template copies its times into FromTime and ToTime, and tapping a day toggles its
 * selection. AddExtraAvailability sends one request per selected day and goes back only when every
 * request succeeded. OnNavigatedFrom hands the week back and adds a "donotreload" flag when
 * nothing was added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Dalmedor.Tools;
using Dalmedor.Data;

namespace Dalmedor.ViewModels
{
    public class AddExtraAvailabilityPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPageDialogService dialogService;

        /// <summary>
        /// Set in OnNavigatedTo from the "date" parameter; the end is six days later, so the range
        /// covers seven days inclusive.
        /// </summary>
        private DateTime weekStartDate;
        private DateTime weekEndDate;

        /// <summary>
        /// Becomes true once any single day is registered and is never reset, so it decides whether
        /// OnNavigatedFrom adds "donotreload".
        /// </summary>
        private bool availabilityAdded;

        public AddExtraAvailabilityPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            SelectDayCommand = new DelegateCommand<AddExtraAvailabilityDay>(SelectDay);

            SelectTemplateCommand = new DelegateCommand<ExtraAvailabilityTemplate>(SelectTemplate);

            AddExtraAvailabilityCommand = new DelegateCommand(AddExtraAvailability);
        }

        #region -- Public properties --

        /// <summary>
        /// Starts true so the page shows as loading until OnNavigatedTo has built the days and
        /// templates.
        /// </summary>
        private bool isLoading = true;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        private string dateRange;
        public string DateRange
        {
            get { return dateRange; }
            set { SetProperty(ref dateRange, value); }
        }

        private TimeSpan fromTime;
        public TimeSpan FromTime
        {
            get { return fromTime; }
            set { SetProperty(ref fromTime, value); }
        }

        private TimeSpan toTime;
        public TimeSpan ToTime
        {
            get { return toTime; }
            set { SetProperty(ref toTime, value); }
        }

        private ObservableCollection<AddExtraAvailabilityDay> days;
        public ObservableCollection<AddExtraAvailabilityDay> Days
        {
            get { return days; }
            set { SetProperty(ref days, value); }
        }

        private ObservableCollection<ExtraAvailabilityTemplate> templates;
        public ObservableCollection<ExtraAvailabilityTemplate> Templates
        {
            get { return templates; }
            set { SetProperty(ref templates, value); }
        }

        /// <summary>
        /// Set for the whole of a submission run; it is cleared after a validation failure and
        /// after all requests have finished.
        /// </summary>
        private bool isSubmitted;
        public bool IsSubmitted
        {
            get { return isSubmitted; }
            set { SetProperty(ref isSubmitted, value); }
        }

        #endregion

        #region -- Commands --

        public DelegateCommand<AddExtraAvailabilityDay> SelectDayCommand { get; private set; }

        async void SelectDay(AddExtraAvailabilityDay day)
        {
            day.IsSelected = !day.IsSelected;
        }

        public DelegateCommand<ExtraAvailabilityTemplate> SelectTemplateCommand { get; private set; }

        /// <summary>
        /// Only the two times change; the selected days stay as they are.
        /// </summary>
        async void SelectTemplate(ExtraAvailabilityTemplate template)
        {
            FromTime = template.FromTime;
            ToTime = template.ToTime;
        }

        public DelegateCommand AddExtraAvailabilityCommand { get; private set; }

        async void AddExtraAvailability()
        {
            // A tap that arrives while an earlier submission is still awaiting its requests is
            // dropped.
            if (IsSubmitted)
            {
                return;
            }

            IsSubmitted = true;

            if (!Days.Any(d => d.IsSelected))
            {
                await dialogService.DisplayAlertAsync("Validatiefout", "Selecteer minstens één dag waar je extra beschikbaarheid voor wilt opgeven.", "Ok");

                IsSubmitted = false;
                return;
            }

            foreach (var day in Days.Where(d => d.IsSelected))
            {
                try
                {
                    // Time of day is removed so that FromTime is added to midnight of that day.
                    var beginOfDay = day.Date.Date;

                    var from = beginOfDay.Add(FromTime);
                    DateTime to;
                    // A window whose end is not after its start is taken to cross midnight: for
                    // example, 22:00 to 06:00 on Monday gives Monday 22:00 to Tuesday 06:00. Equal
                    // times give a full 24 hours.
                    if (FromTime >= ToTime)
                    {
                        to = from.Date.AddDays(1).Add(ToTime);
                    }
                    else
                    {
                        to = from.Date.Add(ToTime);
                    }

                    var dto = new AddAvailabilityDto
                    {
                        From = from,
                        To = to
                    };

                    // Each day is sent separately; a registered day is deselected, so the days
                    // that failed stay selected and a new tap sends only those.
                    if (await App.DalmedorProxy.AddExtraAvailabilityAsync(dto))
                    {
                        availabilityAdded = true;
                        day.IsSelected = false;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and the loop continues; the day stays selected, so the
                    // check below counts it as failed.
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            }

            IsSubmitted = false;
            // Any day still selected either failed or threw. The page stays open so the user can
            // retry.
            if (Days.Any(d => d.IsSelected))
            {
                await dialogService.DisplayAlertAsync("Fout opgetreden", "Extra beschikbaarheid opgeven is niet gelukt voor alle gekozen dagen. Probeer het nogmaals.", "Ok");
                return;
            }

            await navigationService.GoBackAsync();
        }

        #endregion

        #region -- Overrides --

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsLoading = true;

            // The caller must pass a DateTime under "date"; it is used as the first day of the
            // week.
            weekStartDate = (DateTime)parameters["date"];
            weekEndDate = weekStartDate.AddDays(6);

            var items = new List<AddExtraAvailabilityDay>();

            // Builds a row for the start day and for each of the six days after it, all with the
            // time of day removed.
            for (var i = 0; i < 7; i++)
            {
                items.Add(new AddExtraAvailabilityDay
                {
                    Date = weekStartDate.Date.AddDays(i)
                });
            }

            Days = new ObservableCollection<AddExtraAvailabilityDay>(items);

            DateRange = DateFormatter.GetFullDateAsShortAsPossible(weekStartDate, weekEndDate);

            var templates = await App.DalmedorProxy.GetAvailabilityTemplatesAsync();
            // A null result from the proxy becomes an empty template list.
            Templates = new ObservableCollection<ExtraAvailabilityTemplate>(templates ?? new List<ExtraAvailabilityTemplate>());

            IsLoading = false;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // When nothing was added, the flag is added unless the caller already set it. After a
            // successful addition it is left out.
            if (!parameters.ContainsKey("donotreload") && !availabilityAdded)
            {
                parameters.Add("donotreload", true);
            }

            // Passes the shown week back under "date" unless a value is already present.
            if (!parameters.ContainsKey("date"))
            {
                parameters.Add("date", weekStartDate);
            }
        }

        #endregion
    }
}
