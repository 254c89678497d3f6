using Prism.Commands;
using Prism.Navigation;

namespace Dalmedor.ViewModels
{
    /// <summary>
    /// Holds the command and flag for the test crash page.
    /// </summary>
    public class TestCrashPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private bool crashCreated;

        public TestCrashPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            GenerateTestCrashCommand = new DelegateCommand(GenerateTestCrash);
        }

        public bool CrashCreated
        {
            get { return crashCreated; }
            set { SetProperty(ref crashCreated, value); }
        }

        public DelegateCommand GenerateTestCrashCommand { get; private set; }

        /// <summary>
        /// Has no body, so the command does nothing and CrashCreated is never set.
        /// </summary>
        private async void GenerateTestCrash()
        {
        }
    }
}
