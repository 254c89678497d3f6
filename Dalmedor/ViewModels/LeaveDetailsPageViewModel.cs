/*
 * Shows one leave entry and lets the user delete it through the shared proxy after confirming. A
 * normal exit adds "donotreload" so the previous page keeps its data. After a deletion that flag
 * is left out, so the leave list reloads without the removed entry.
 */
using Dalmedor.Data;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalmedor.ViewModels
{
    public class LeaveDetailsPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IPageDialogService dialogService;

        public LeaveDetailsPageViewModel(INavigationService navigationService,
            IPageDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            this.DeleteLeaveCommand = new DelegateCommand(this.DeleteLeave);
        }

        /// <summary>
        /// Set only after the delete call completes. It decides whether OnNavigatedFrom suppresses
        /// the reload.
        /// </summary>
        private bool leaveDeleted = false;

        private Leave leave;
        public Leave Leave
        {
            get { return this.leave; }
            set { SetProperty(ref this.leave, value); }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("donotreload") && !this.leaveDeleted)
            {
                parameters.Add("donotreload", true);
            }
        }

        public DelegateCommand DeleteLeaveCommand { get; private set; }
        private async void DeleteLeave()
        {
            // Leave must be set. Entries that cannot be deleted make the command do nothing,
            // without a message.
            if (!this.Leave.IsDeletable)
                return;

            bool confirmDelete = await dialogService.DisplayAlertAsync("Verlof verwijderen?",
                $"Weet je zeker dat je dit verlof wilt verwijderen?",
                "Ja",
                "Nee");

            if (confirmDelete)
            {
                // When offline the confirmed delete is dropped silently.
                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                    return;

                await App.DalmedorProxy.DeleteLeaveAsync(this.Leave.Key);

                // Set before GoBackAsync because OnNavigatedFrom runs during that navigation and
                // reads this flag.
                this.leaveDeleted = true;
                await navigationService.GoBackAsync();
            }
        }
    }
}
