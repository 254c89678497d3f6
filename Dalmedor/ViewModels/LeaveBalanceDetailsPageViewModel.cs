/*
 * Exposes one leave balance to a details page. When leaving, it adds a "donotreload" navigation
 * parameter so the leave list page skips its refresh on return.
 */
using Dalmedor.Data;
using Prism.Navigation;

namespace Dalmedor.ViewModels
{
    public class LeaveBalanceDetailsPageViewModel : ViewModelBase
    {
        private LeaveBalance leaveBalance;
        public LeaveBalance LeaveBalance
        {
            get { return this.leaveBalance; }
            set { SetProperty(ref this.leaveBalance, value); }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("donotreload"))
            {
                parameters.Add("donotreload", true);
            }
        }
    }
}
