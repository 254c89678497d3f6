/*
 * Builds the side menu and shows the signed-in user's display name from secure storage. Each menu
 * item carries a navigation path as its command parameter, and NavigateCommand passes that path to
 * the navigation service. The clock entry is added only when the proxy's clock overview lists at
 * least one customer, so the menu is published only after that request finishes.
 */
using Dalmedor.Tools;
using Plugin.SecureStorage;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalmedor.ViewModels
{
    public class MyMasterDetailViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;

        public MyMasterDetailViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            this.NavigateCommand = new DelegateCommand<string>(this.Navigate);
        }

        private string displayName;
        public string DisplayName
        {
            get { return this.displayName; }
            set { SetProperty(ref this.displayName, value); }
        }

        private List<MenuPageItemViewModel> items;
        public List<MenuPageItemViewModel> Items
        {
            get { return this.items; }
            set { SetProperty(ref this.items, value); }
        }

        public DelegateCommand<string> NavigateCommand { get; set; }
        /// <summary>
        /// A null or empty path is ignored. NavigateAsync is not awaited, so the command returns at
        /// once.
        /// </summary>
        private void Navigate(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            navigationService.NavigateAsync(name);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Null is the fallback, so a missing key shows no name.
            this.DisplayName = CrossSecureStorage.Current.GetValue(SecureStorageNameProvider.GetValueName("displayname"), null);

            var menuItems = new List<MenuPageItemViewModel>()
            {
                new MenuPageItemViewModel()
                {
                    Title = "Mijn rooster",
                    IconSource = "ic_access_time.png",
                    CommandParameter = $"MyNavigationPage/SchedulePage?date={DateTime.Today:yyyy-MM-dd}"
                },
                new MenuPageItemViewModel()
                {
                    Title = "Mijn verlof",
                    IconSource = "ic_action_date_range.png",
                    CommandParameter = "MyNavigationPage/LeavePage"
                },
                new MenuPageItemViewModel()
                {
                    Title = "Beschikbaarheid",
                    IconSource = "ic_event_available.png",
                    CommandParameter = $"MyNavigationPage/AvailabilityPage?date={DateTime.Today:yyyy-MM-dd}"
                },
                new MenuPageItemViewModel()
                {
                    Title = "Berichten",
                    IconSource = "ic_notifications_none.png",
                    CommandParameter = "MyNavigationPage/NotificationsPage"
                },
            };

            // Items is assigned only after this await, so the menu keeps its earlier contents
            // until the request returns.
            var overview = await App.DalmedorProxy.GetClockOverviewAsync();
            // A null overview, a null customer list or an empty customer list leaves out the clock
            // entry, which otherwise sits between "Berichten" and "Over".
            if (overview != null && overview.Customers != null && overview.Customers.Any())
            {
                menuItems.Add(new MenuPageItemViewModel()
                {
                    Title = "Klokken",
                    IconSource = "ic_timer.png",
                    CommandParameter = "MyNavigationPage/ClockPage"
                });
            }

            menuItems.AddRange(new List<MenuPageItemViewModel>()
            {
                new MenuPageItemViewModel()
                {
                    Title = "Over",
                    IconSource = "ic_info_outline.png",
                    CommandParameter = "MyNavigationPage/AboutPage"
                },
                new MenuPageItemViewModel()
                {
                    Title = "Uitloggen",
                    IconSource = "ic_exit_to_app.png",
                    CommandParameter = "/LoginPage?action=logoff"
                },
            });

            this.Items = menuItems;

            // The base handler runs only after the menu has been published.
            base.OnNavigatedTo(parameters);
        }
    }
}
