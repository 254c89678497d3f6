/*
 * Code-behind page that builds its XAML and does nothing when Prism destroys it.
 */
using Prism.Navigation;

namespace Dalmedor.Views
{
    public partial class ClockPage : IDestructible
    {
        public ClockPage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
        }
    }
}
