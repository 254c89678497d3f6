/*
 * Lists leave balances and leave entries loaded from the shared proxy, and on taps navigates to
 * the detail pages or the add-leave page. Data reloads on every arrival unless the returning page
 * passed "donotreload", which the detail pages do except after a deletion. Loading runs as async
 * void, so failures are caught and tracked in App Center rather than passed to callers.
 */
using Dalmedor.Data;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalmedor.ViewModels
{
    public class LeavePageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;

        public LeavePageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            this.AddLeaveCommand = new DelegateCommand(this.AddLeave);
            this.LeaveBalanceTappedCommand = new DelegateCommand<LeaveBalance>(this.LeaveBalanceTapped);
            this.LeaveTappedCommand = new DelegateCommand<Leave>(this.LeaveTapped);
        }

        private bool isLoading = true;
        public bool IsLoading
        {
            get { return this.isLoading; }
            set { SetProperty(ref this.isLoading, value); }
        }

        private List<LeaveBalance> leaveBalances;
        public List<LeaveBalance> LeaveBalances
        {
            get { return this.leaveBalances; }
            set { SetProperty(ref this.leaveBalances, value); }
        }

        private ObservableCollection<Leave> leaves;
        public ObservableCollection<Leave> Leaves
        {
            get { return this.leaves; }
            set { SetProperty(ref this.leaves, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Parameters may be null on first arrival; only a returning detail page supplies the
            // skip key.
            if (parameters != null && parameters.ContainsKey("donotreload"))
                return;

            this.UpdateLeaves();
        }

        public DelegateCommand<LeaveBalance> LeaveBalanceTappedCommand { get; private set; }
        private async void LeaveBalanceTapped(LeaveBalance leaveBalance)
        {
            var navigationParameter = new NavigationParameters();
            // The tapped item is passed under the key "LeaveBalance"; the target page has to read
            // that same key.
            navigationParameter.Add("LeaveBalance", leaveBalance);

            await navigationService.NavigateAsync("LeaveBalanceDetailsPage", navigationParameter);
        }

        public DelegateCommand<Leave> LeaveTappedCommand { get; private set; }
        private async void LeaveTapped(Leave leave)
        {
            var navigationParameter = new NavigationParameters();
            navigationParameter.Add("Leave", leave);

            await navigationService.NavigateAsync("LeaveDetailsPage", navigationParameter);
        }

        public DelegateCommand AddLeaveCommand { get; private set; }
        private async void AddLeave()
        {
            // When offline the tap is ignored without any feedback.
            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                return;

            await navigationService.NavigateAsync("AddLeavePage");
        }

        private async void UpdateLeaves()
        {
            try
            {
                this.IsLoading = true;

                // When offline it returns before any request, leaving IsLoading true and the
                // previous lists in place.
                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                    return;

                this.LeaveBalances = await App.DalmedorProxy.GetLeaveBalancesAsync();

                var leaves = await App.DalmedorProxy.GetLeavesAsync();
                // A new collection replaces the old one, so bindings refresh through the property
                // change. A null result makes this constructor throw, which ends in the catch
                // below.
                this.Leaves = new ObservableCollection<Leave>(leaves);

                this.IsLoading = false;
            }
            catch (Exception ex)
            {
                // Failures are tracked only; IsLoading keeps the true value set above.
                Crashes.TrackError(ex);
            }
        }
    }
}
