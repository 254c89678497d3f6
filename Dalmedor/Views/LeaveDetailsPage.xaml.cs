/*
 * Page code-behind that loads its XAML markup and accepts Prism teardown.
 */
using Prism.Navigation;

namespace Dalmedor.Views
{
    public partial class LeaveDetailsPage : IDestructible
    {
        public LeaveDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty, so teardown releases nothing held by this page.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
