/*
 * Page code-behind whose only work is building its XAML-compiled view in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;

using Dalmedor.Controls;
using Dalmedor.ViewModels;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : PortraitOnlyPage, IDestructible
    {
        public ChangePasswordPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this when the page is removed from navigation, and it holds nothing to
        /// release.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
