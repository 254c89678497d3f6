/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and takes part in Prism's page
 * teardown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Ioc;
using Prism.Navigation;
using Newtonsoft.Json;
using Prism.Services;

namespace Dalmedor.Views
{
	public partial class AddLeavePage : ContentPage, IDestructible
	{
        public AddLeavePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this when the page leaves navigation; the page holds nothing to release
        /// here.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
