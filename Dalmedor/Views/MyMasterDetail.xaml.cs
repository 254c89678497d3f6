using Xamarin.Forms;
using Prism.Navigation;
using Dalmedor.ViewModels;

namespace Dalmedor.Views
{
    /// <summary>
    /// The side menu shell: the master lists the menu entries, the detail comes from navigation.
    /// </summary>
    public partial class MyMasterDetail : MasterDetailPage, IDestructible
    {
        public MyMasterDetail()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
        }

        void OnItemTapped(object sender, ItemTappedEventArgs args)
        {
            ((MyMasterDetailViewModel)BindingContext).NavigateCommand.Execute(((MenuPageItemViewModel)args.Item).CommandParameter);
        }
    }
}
