/*
 * Two layouts, a StackLayout and a FlexLayout, show one child view per item of a bound collection,
 * and both hand the work to one RepeaterItems helper each. Their ItemsSource and ItemTemplate
 * property-changed callbacks call the helper, which reads the current values back through
 * delegates passed to it when it was built. Every change rebuilds all children from scratch
 * instead of patching them, whether it is a new source, a new template or a CollectionChanged
 * event from an observable source.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Dalmedor.Controls
{
    /// <summary>
    /// A StackLayout with one child per item of ItemsSource, made from an ItemTemplate of ViewCells.
    /// It follows the changes of an observable collection.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        /// <summary>
        /// A new source moves the CollectionChanged subscription from the old collection to the new
        /// one and then refills.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).items.SetSource(oldValue, newValue));

        /// <summary>
        /// A new template only refills and leaves the subscription as it is.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).items.Fill());

        private readonly RepeaterItems items;

        public RepeaterView()
        {
            // The delegates read the bindable properties each time they are called, so the helper
            // always sees the current values. The field is set here because the property callbacks
            // dereference it.
            this.items = new RepeaterItems(this, () => ItemsSource, () => ItemTemplate);
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
    }

    /// <summary>
    /// RepeaterView's items on a FlexLayout, so they wrap.
    /// </summary>
    public class RepeaterFlexView : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterFlexView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterFlexView)bindable).items.SetSource(oldValue, newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterFlexView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterFlexView)bindable).items.Fill());

        private readonly RepeaterItems items;

        public RepeaterFlexView()
        {
            this.items = new RepeaterItems(this, () => ItemsSource, () => ItemTemplate);
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
    }

    /// <summary>
    /// Makes a layout's children from its items and template.
    /// </summary>
    internal class RepeaterItems
    {
        /// <summary>
        /// Fill clears all of this layout's Children, so a child added by other code is lost on the
        /// next refill.
        /// </summary>
        private readonly Layout<View> layout;
        private readonly System.Func<IEnumerable> source;
        private readonly System.Func<DataTemplate> template;

        public RepeaterItems(Layout<View> layout, System.Func<IEnumerable> source, System.Func<DataTemplate> template)
        {
            this.layout = layout;
            this.source = source;
            this.template = template;
        }

        /// <summary>
        /// Either value may be null or a plain IEnumerable, and then the pattern test fails and no
        /// handler is moved. Such a plain list is shown once, and later changes to it appear only
        /// when the property is set again.
        /// </summary>
        public void SetSource(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }

            Fill();
        }

        /// <summary>
        /// The rebuild is complete every time. For a source of three items, the layout is cleared
        /// and three new views are added, each from a fresh CreateContent call, so no view is
        /// reused. A null source or a null template leaves the layout empty.
        /// </summary>
        public void Fill()
        {
            this.layout.Children.Clear();
            if (this.source() == null || this.template() == null)
            {
                return;
            }

            foreach (var item in this.source())
            {
                var content = this.template().CreateContent();
                // A template may give a ViewCell, whose View is used, or a View directly. Any
                // other content makes the cast throw InvalidCastException, and a ViewCell with no
                // View gives null, so the next line throws.
                var view = content is ViewCell cell ? cell.View : (View)content;
                // Each view's bindings resolve against its own item, not against the layout's
                // binding context.
                view.BindingContext = item;
                this.layout.Children.Add(view);
            }
        }

        /// <summary>
        /// Every kind of change (add, remove, replace, move or reset) rebuilds everything, so
        /// adding one item to a list of n recreates n+1 views.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            Fill();
        }
    }
}
