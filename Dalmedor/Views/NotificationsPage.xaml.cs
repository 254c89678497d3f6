/*
 * Backs a XAML-compiled Xamarin.Forms page and implements Prism's IDestructible with an empty
 * Destroy, so removing the page from navigation releases nothing extra.
 */
using Prism.Navigation;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage, IDestructible
    {
        public NotificationsPage()
        {
            // Builds the page's controls from its compiled XAML.
            InitializeComponent();
        }

        public void Destroy()
        {
        }
    }
}
