/*
 * Backs a page for checking crash reporting. Its command sends a TestCrashException to App Center
 * as a handled error and sets CrashCreated for the view.
 */
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;

namespace Dalmedor.ViewModels
{
    public class TestCrashPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        /// <summary>
        /// Starts false; only GenerateTestCrash changes it, and always sets it to true.
        /// </summary>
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
        /// Reports a test crash to App Center and shows the notice.
        /// </summary>
        private async void GenerateTestCrash()
        {
            // TrackError records the exception without throwing it, so the app keeps running.
            Crashes.TrackError(new TestCrashException());
            CrashCreated = true;
        }
    }
}
