/*
 * Code-behind for the login page: the constructor loads the XAML layout, and Prism's Destroy
 * teardown hook does nothing.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dalmedor.Controls;
using Dalmedor.ViewModels;

namespace Dalmedor.Views
{
    public partial class LoginPage : PortraitOnlyPage, IDestructible
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
        }
    }
}
