/*
 * Base for page view models: it provides Prism change notices, overridable no-op navigation hooks,
 * and IAutoInitialize, which fills properties from matching navigation parameters.
 */
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;

namespace Dalmedor.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, IAutoInitialize
    {
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
 
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }
     }
}
