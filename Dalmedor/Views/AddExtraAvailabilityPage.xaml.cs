/*
 * Code-behind for a Xamarin.Forms page that loads its XAML layout and performs no cleanup when
 * Prism destroys it.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalmedor.Views
{
	public partial class AddExtraAvailabilityPage : ContentPage, IDestructible
	{
		public AddExtraAvailabilityPage()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Prism calls this when the page is removed, and nothing here is released.
		/// </summary>
		public void Destroy()
		{
		}
	}
}
