/*
 * A compiled-XAML Xamarin.Forms page whose constructor loads its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;
using Prism.Navigation;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailsPage : ContentPage, IDestructible
    {

        public NotificationDetailsPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Prism calls Destroy when the page leaves navigation; nothing is released here.
        /// </summary>
        public void Destroy()
        {

        }
    }
}
