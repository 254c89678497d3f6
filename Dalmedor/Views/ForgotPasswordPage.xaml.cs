/*
 * Code-behind that only loads its compiled XAML layout when it is constructed.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dalmedor.Controls;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : PortraitOnlyPage, IDestructible
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty Prism cleanup hook that runs when navigation removes this page, since it holds no
        /// resources.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
