/*
 * Xamarin.Forms page that builds its XAML-defined layout and implements Prism's IDestructible with
 * an empty Destroy.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalmedor.Views
{
    public partial class SchedulePage : ContentPage, IDestructible
    {
        public SchedulePage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
        }
    }
}
