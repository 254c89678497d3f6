/*
 * Code-behind for a compiled XAML page that loads its markup on construction and opts into Prism
 * teardown.
 */
using Prism.Navigation;
using Xamarin.Forms.Xaml;

namespace Dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaveBalanceDetailsPage : IDestructible
    {
        public LeaveBalanceDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism calls this when the page is removed from navigation; nothing is released here.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
