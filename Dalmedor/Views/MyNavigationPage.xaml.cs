/*
 * Xamarin.Forms navigation page whose Prism option clears its stack on navigation; Destroy does
 * nothing.
 */
using Dalmedor.Views;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalmedor.Views
{
    public partial class MyNavigationPage : NavigationPage, INavigationPageOptions, IDestructible
    {
        public MyNavigationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always true, so Prism resets the stack on each navigation through this page.
        /// </summary>
        public bool ClearNavigationStackOnNavigation => true;

        public void Destroy() { }
    }
}
