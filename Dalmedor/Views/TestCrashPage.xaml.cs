/*
 * A Xamarin.Forms page that builds its XAML layout and has an empty Prism destroy hook.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalmedor.Views
{
    public partial class TestCrashPage : ContentPage, IDestructible
    {
        public TestCrashPage()
        {
            InitializeComponent();
        }
        public void Destroy()
        {
        }
    }
}
