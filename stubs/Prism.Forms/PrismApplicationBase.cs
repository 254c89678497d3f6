// Stand-in for Prism.Forms' application base: builds the container, registers its own services,
// runs the initializer's and the app's RegisterTypes, then OnInitialized.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            var container = CreateContainerExtension();
            Container = container;
            // Only the dialog service is registered here; Prism also registers its navigation
            // service, event aggregator and other required types before the app's RegisterTypes.
            container.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            ViewModelLocator.ViewModelFactory = (page, type) =>
                container.Resolve(type, (typeof(INavigationService), new PageNavigationService(container, page)));
            NavigationService = new PageNavigationService(container, null);

            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
