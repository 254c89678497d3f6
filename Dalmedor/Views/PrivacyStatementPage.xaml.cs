/*
 * Xamarin.Forms page whose layout comes entirely from its XAML markup.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalmedor.Views
{
    public partial class PrivacyStatementPage : ContentPage, IDestructible
    {

        public PrivacyStatementPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism teardown hook; the page holds nothing to release.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
