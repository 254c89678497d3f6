/*
 * Xamarin.Forms page that builds its controls from XAML and does nothing when Prism's Destroy
 * runs.
 */
using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalmedor.Views {
    public partial class ShiftPage : ContentPage, IDestructible {
        public ShiftPage() 
            => this.InitializeComponent();

        public void Destroy() { }
    }
}
