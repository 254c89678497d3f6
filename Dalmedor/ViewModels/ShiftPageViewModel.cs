/*
 * Holds the shift for the shift page. Prism's auto-initialize fills Shift from the "Shift"
 * navigation parameter.
 */
namespace Dalmedor.ViewModels
{
    public class ShiftPageViewModel : ViewModelBase
    {
        private ShiftViewModel shift;

        public ShiftViewModel Shift
        {
            get { return shift; }
            set { SetProperty(ref shift, value); }
        }
    }
}
