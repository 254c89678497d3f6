/*
 * Builds in code the cell for one hours row of the leave form, and loads the page's XAML at
 * runtime. LoadHourTemplate hands the page to a LeaveRowTemplate, which returns a ViewCell with a
 * bound caption, a numeric duration entry, a unit label and a separator, styled by resource key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;

namespace Dalmedor.Views
{
	public partial class AddLeavePage : ContentPage, IDestructible
	{
		private global::Xamarin.Forms.ContentPage This;

		void __InitComponentRuntime ()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::Dalmedor.Views.AddLeavePage));
			// This stays null until this method runs, and stays null if the XAML names no such
			// element.
			This = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage> ((global::Xamarin.Forms.Element) this, "This");
		}

		/// <summary>
		/// Makes one hours row of the form.
		/// </summary>
		private object LoadHourTemplate()
		{
			// Setting root lets style lookup search the page's resources before the application's.
			return new LeaveRowTemplate { root = this }.LoadDataTemplate();
		}

		private sealed class LeaveRowTemplate
		{
			internal AddLeavePage root;

			internal object LoadDataTemplate()
			{
				var cell = new ViewCell();
				var container = new StackLayout();

				var row = new StackLayout
				{
					Style = FindStyle("InputRowStyle")
				};

				var captionLabel = new Label
				{
					Style = FindStyle("InputRowLabelStyle")
				};
				// Bindings resolve against each cell's BindingContext, so row items need Label and
				// Duration properties.
				captionLabel.SetBinding(Label.TextProperty, "Label");
				row.Children.Add(captionLabel);

				var durationEntry = new Entry
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					WidthRequest = 96d,
					HorizontalTextAlignment = TextAlignment.End,
					Margin = new Thickness(0d, 0d, 4d, 0d),
					Keyboard = Keyboard.Numeric
				};
				// Entry text binds two-way by default, so typed hours flow back into Duration.
				durationEntry.SetBinding(Entry.TextProperty, "Duration");
				row.Children.Add(durationEntry);

				var unitLabel = new Label
				{
					Text = "uur",
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center
				};
				row.Children.Add(unitLabel);

				container.Children.Add(row);

				var separator = new ContentView
				{
					Style = FindStyle("EndSeparatorStyle")
				};
				container.Children.Add(separator);

				cell.View = container;
				return cell;
			}

			private Style FindStyle(string key)
			{
				object value;
				// A key found here returns even if its value isn't a Style, giving null without
				// checking application resources.
				if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
				{
					return value as Style;
				}
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				{
					return value as Style;
				}
				return null;
			}
		}
	}
}
