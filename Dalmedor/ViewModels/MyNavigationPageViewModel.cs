/*
 * View model for the navigation page, with no state or behavior beyond ViewModelBase.
 */
using Dalmedor.Tools;

namespace Dalmedor.ViewModels
{
    public class MyNavigationPageViewModel : ViewModelBase
    {
        public MyNavigationPageViewModel()
        {
        }
    }
}
