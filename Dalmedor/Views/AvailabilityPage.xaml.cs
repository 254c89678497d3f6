/*
 * Xamarin.Forms page that builds its XAML layout on construction and takes part in Prism page
 * teardown with an empty Destroy.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalmedor.Views
{
    public partial class AvailabilityPage : ContentPage, IDestructible
    {
        public AvailabilityPage()
        {
            // Creates the controls declared in the page's XAML, so they exist only after this
            // call.
            InitializeComponent();
        }

        public void Destroy()
        {
        }
    }
}
