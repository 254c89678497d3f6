/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML and takes part in Prism's
 * page teardown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Dalmedor.ViewModels;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeavePage : ContentPage, IDestructible
    {
        public LeavePage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Prism calls this when the page is removed; nothing is released here.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
