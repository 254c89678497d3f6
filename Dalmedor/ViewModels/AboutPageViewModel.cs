using System.Collections.Generic;

using Prism.Commands;
using Prism.Navigation;

using Plugin.DeviceInfo;

namespace Dalmedor.ViewModels
{
    /// <summary>
    /// View model for the about screen: a fixed list of two rows, three in a Debug build, whose
    /// rows may carry a navigation target as their command parameter.
    /// </summary>
    public class AboutPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        public AboutPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            NavigateCommand = new DelegateCommand<string>(Navigate);
            Items = new List<ListItemViewModel>()
            {
                new ListItemViewModel()
                {
                    // This row and the Debug build's test crash row have a CommandParameter; the
                    // version row leaves it null, so tapping it is ignored by Navigate.
                    Title = "Privacybeleid bekijken",
                    Description = "",
                    CommandParameter = "PrivacyStatementPage"
                },
                new ListItemViewModel()
                {
                    Title = "Versie",
                    Description = CrossDeviceInfo.Current.AppVersion,
                },
#if DEBUG
                new ListItemViewModel()
                {
                    Title = "Genereer test crash",
                    Description = "",
                    CommandParameter = "TestCrashPage"
                },
#endif
            };
        }

        #region -- Public properties --

        private List<ListItemViewModel> items;
        public List<ListItemViewModel> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        #endregion

        #region -- Commands --

        public DelegateCommand<string> NavigateCommand { get; set; }

        /// <summary>
        /// Rows without a target pass null or empty and do nothing; any other value is used as a
        /// page name for navigation.
        /// </summary>
        void Navigate(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            navigationService.NavigateAsync(name);
        }

        #endregion
    }
}
