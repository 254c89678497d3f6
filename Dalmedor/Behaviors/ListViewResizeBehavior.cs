/*
 * Keeps an attached ListView's HeightRequest matched to its rows, recomputing it on every
 * ItemAppearing and ItemDisappearing event.
 */
using Dalmedor.ViewModels;
using Prism.Behaviors;
using System.Linq;
using Xamarin.Forms;

namespace Dalmedor.Behaviors {
	public class ListViewResizeBehavior : BehaviorBase<ListView>
	{
		protected override void OnAttachedTo(BindableObject bindable)
		{
			base.OnAttachedTo(bindable);
			this.AssociatedObject.ItemAppearing += AdjustHeight;
			this.AssociatedObject.ItemDisappearing += AdjustHeight;
		}

		protected override void OnDetachingFrom(BindableObject bindable)
		{
			// Removed before the base clears AssociatedObject, so no item event reaches a
			// detached behavior.
			this.AssociatedObject.ItemAppearing -= AdjustHeight;
			this.AssociatedObject.ItemDisappearing -= AdjustHeight;
			base.OnDetachingFrom(bindable);
		}

		private void AdjustHeight(object sender, ItemVisibilityEventArgs args)
		{
			var itemsSource = this.AssociatedObject.ItemsSource;
			if (itemsSource != null && itemsSource.OfType<object>().Any())
			{
				// Every item in the source counts, not just visible ones, so 3 items at RowHeight
				// 40 give 3 * 40 + 1 = 121.
				this.AssociatedObject.HeightRequest = itemsSource.OfType<object>().Count() * this.AssociatedObject.RowHeight + 1d;
			}
			else
			{
				// A null or empty source shrinks the list to 1 rather than 0.
				this.AssociatedObject.HeightRequest = 1d;
			}
		}
	}
}
