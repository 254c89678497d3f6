// Stand-in for Prism.Forms' navigation (Prism.Navigation, Prism.AppModel): named pages, paths of
// segments, the view models' navigation hooks and the system back button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.AppModel
{
    /// <summary>
    /// Navigation parameters are set on the view model's properties of the same name before
    /// OnNavigatedTo.
    /// </summary>
    public interface IAutoInitialize
    {
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        object this[string key] { get; }
    }

    public class NavigationParameters : List<KeyValuePair<string, object>>, INavigationParameters
    {
        public void Add(string key, object value) => Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => this.Any(p => p.Key == key);

        public object this[string key] => this.FirstOrDefault(p => p.Key == key).Value;
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationPageOptions
    {
        bool ClearNavigationStackOnNavigation { get; }
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        Task GoBackAsync();

        Task GoBackAsync(INavigationParameters parameters);
    }

    /// <summary>
    /// The navigation service of one page; the application's own has no page.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private static INavigationParameters backParameters;

        private readonly IContainerProvider container;
        private readonly Page page;

        public PageNavigationService(IContainerProvider container, Page page)
        {
            this.container = container;
            this.page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var segments = name.Trim('/').Split('/');
            var pages = new List<Page>();
            var pageParameters = new List<INavigationParameters>();
            foreach (var segment in segments)
            {
                var path = UriParsingHelper.Split(segment, parameters, out var segmentParameters);
                pages.Add((Page)container.Resolve(typeof(object), path));
                pageParameters.Add(segmentParameters);
            }

            for (var i = 1; i < pages.Count; i++)
            {
                await AttachAsync(pages[i - 1], pages[i]);
            }

            var application = Application.Current;
            var leaving = GetShownPage(application.MainPage);
            var removed = new List<Page>();
            var context = page == null || name.StartsWith("/") ? null : page;
            if (leaving != null)
            {
                CallNavigationAware(leaving, parameters, false);
            }

            if (context is MasterDetailPage masterDetail)
            {
                removed.Add(masterDetail.Detail);
                if (masterDetail.Detail is NavigationPage current && current.GetType() == pages[0].GetType()
                    && !(current is INavigationPageOptions options && options.ClearNavigationStackOnNavigation))
                {
                    removed.Clear();
                    pages.RemoveAt(0);
                    pageParameters.RemoveAt(0);
                    await AttachAsync(current, pages[0]);
                }
                else
                {
                    masterDetail.Detail = pages[0];
                }

                masterDetail.IsPresented = false;
            }
            else if (context?.Parent is NavigationPage navigationPage)
            {
                await AttachAsync(navigationPage, pages[0]);
            }
            else
            {
                removed.Add(application.MainPage);
                application.MainPage = pages[0];
            }

            for (var i = 0; i < pages.Count; i++)
            {
                CallNavigationAware(pages[i], pageParameters[i], true);
            }

            foreach (var old in removed.Where(p => p != null))
            {
                Destroy(old);
            }
        }

        public Task GoBackAsync() => GoBackAsync(null);

        public async Task GoBackAsync(INavigationParameters parameters)
        {
            // Only a page inside a navigation stack that has a page below it goes back here, and
            // otherwise nothing happens; Prism also pops modal pages.
            if (page?.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                backParameters = parameters ?? new NavigationParameters();
                await navigationPage.PopAsync();
            }
        }

        private async Task AttachAsync(Page parent, Page child)
        {
            if (parent is MasterDetailPage masterDetail)
            {
                masterDetail.Detail = child;
            }
            else if (parent is NavigationPage navigationPage)
            {
                navigationPage.Popped -= OnPopped;
                navigationPage.Popped += OnPopped;
                await navigationPage.PushAsync(child);
            }
        }

        /// <summary>
        /// Runs for GoBackAsync and for the system back button alike, so both hand one and the same
        /// parameters object from the page that is left to the page shown again.
        /// </summary>
        private static void OnPopped(object sender, NavigationEventArgs args)
        {
            var parameters = backParameters ?? new NavigationParameters();
            backParameters = null;
            CallNavigationAware(args.Page, parameters, false);
            CallNavigationAware(((NavigationPage)sender).CurrentPage, parameters, true);
            Destroy(args.Page);
        }

        /// <summary>
        /// The page the user sees: the detail of a master-detail page, the top of a navigation page.
        /// </summary>
        private static Page GetShownPage(Page root)
        {
            // The modal stack and the current page of tabbed or carousel pages are not followed
            // here, whereas Prism's current-page lookup checks the modal stack first and descends
            // into those pages.
            switch (root)
            {
                case MasterDetailPage masterDetail:
                    return GetShownPage(masterDetail.Detail);
                case NavigationPage navigationPage:
                    return GetShownPage(navigationPage.CurrentPage);
                default:
                    return root;
            }
        }

        private static void CallNavigationAware(Page target, INavigationParameters parameters, bool navigatedTo)
        {
            // Only the view model is called here; Prism calls INavigationAware on the page itself
            // as well as on its view model.
            if (!(target?.BindingContext is INavigationAware aware))
            {
                return;
            }

            if (!navigatedTo)
            {
                aware.OnNavigatedFrom(parameters);
                return;
            }

            if (aware is AppModel.IAutoInitialize)
            {
                foreach (var parameter in parameters)
                {
                    var property = aware.GetType().GetProperty(parameter.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && property.CanWrite && (parameter.Value == null || property.PropertyType.IsInstanceOfType(parameter.Value)))
                    {
                        property.SetValue(aware, parameter.Value);
                    }
                }
            }

            aware.OnNavigatedTo(parameters);
        }

        private static void Destroy(Page removed)
        {
            // Only master-detail and navigation pages pass on their children here; Prism also
            // destroys the children of tabbed and carousel pages.
            var children = removed is MasterDetailPage masterDetail ? new[] { masterDetail.Master, masterDetail.Detail }
                : removed is NavigationPage navigationPage ? navigationPage.Navigation.NavigationStack.ToArray() : new Page[0];
            foreach (var child in children)
            {
                Destroy(child);
            }

            (removed.BindingContext as IDestructible)?.Destroy();
            (removed as IDestructible)?.Destroy();
        }
    }
}

namespace Prism.Common
{
    public static class UriParsingHelper
    {
        /// <summary>
        /// Splits "Name?a=1&amp;b=2" into its name and the given parameters with the query's added.
        /// </summary>
        public static string Split(string segment, Navigation.INavigationParameters given, out Navigation.INavigationParameters parameters)
        {
            var result = new Navigation.NavigationParameters();
            foreach (var parameter in given)
            {
                result.Add(parameter);
            }

            var parts = segment.Split(new[] { '?' }, 2);
            if (parts.Length > 1)
            {
                foreach (var pair in parts[1].Split('&').Where(p => p.Length > 0))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    result.Add(Uri.UnescapeDataString(keyValue[0]), keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty);
                }
            }

            parameters = result;
            return parts[0];
        }
    }
}
