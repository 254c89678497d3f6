/*
 * Code-behind for a page that forwards the command parameter of a tapped list item to its view
 * model's navigation command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Dalmedor.ViewModels;

namespace Dalmedor.Views {
    public partial class AboutPage : ContentPage, IDestructible {
        public AboutPage() {
            InitializeComponent();
        }

        public void Destroy() {
        }

        /// <summary>
        /// Both casts throw InvalidCastException unless the binding context is an
        /// AboutPageViewModel and the tapped item a ListItemViewModel.
        /// </summary>
        void OnItemTapped(object sender, ItemTappedEventArgs args) {
            ((AboutPageViewModel)BindingContext).NavigateCommand.Execute(((ListItemViewModel)args.Item).CommandParameter);
        }
    }
}
