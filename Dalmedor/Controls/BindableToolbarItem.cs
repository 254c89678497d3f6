using Xamarin.Forms;

namespace Dalmedor.Controls
{
    /// <summary>
    /// A toolbar item with a bindable IsVisible: hiding removes it from its page's toolbar, showing
    /// adds it again.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true,
                propertyChanged: (bindable, oldValue, newValue) => ((BindableToolbarItem)bindable).UpdateToolbar());

        private Page page;

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The page is kept, because removal from the toolbar clears Parent.
            if (this.page == null && Parent is Page parentPage)
            {
                this.page = parentPage;
                this.page.BindingContextChanged += (sender, args) => BindingContext = this.page.BindingContext;
            }
        }

        /// <summary>
        /// Runs after the current change of the toolbar, which may be the one that gave this item
        /// its binding context.
        /// </summary>
        private void UpdateToolbar()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this.page == null)
                {
                    return;
                }

                if (!IsVisible)
                {
                    this.page.ToolbarItems.Remove(this);
                }
                else if (!this.page.ToolbarItems.Contains(this))
                {
                    this.page.ToolbarItems.Add(this);
                }
            });
        }
    }
}
