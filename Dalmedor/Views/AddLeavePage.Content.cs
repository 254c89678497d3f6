/*
 * Builds the leave-request page in code. It registers converters and styles as page resources,
 * then assembles a header, a three-tab selector and a form whose pickers, editor and commands bind
 * by name to an auto-wired view model. View-model flags choose which rows show, while GetResource
 * and OnPlatformValue supply application resources and per-platform values.
 */
using Dalmedor.Controls;
using Dalmedor.Converters;
using Prism.Behaviors;
using Prism.Navigation;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Dalmedor.Views
{
    public partial class AddLeavePage : ContentPage, IDestructible
    {
        private void InitializeComponent()
        {
            var tabTextColorConverter = new BoolToColorConverter
            {
                TrueColor = GetResource<Color>("ThemeMainColor"),
                FalseColor = GetResource<Color>("NormalTextColor")
            };
            var tabBackgroundColorConverter = new BoolToColorConverter
            {
                TrueColor = Color.White,
                FalseColor = GetResource<Color>("InactiveTabColor")
            };

            var templateBlockStyle = new Style(typeof(ContentView))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(16) }
                }
            };

            var templateBlockTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.TextColorProperty, Value = GetResource<Color>("NormalTextColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = OnPlatformValue(18d, 16d) }
                }
            };

            var inputRowStyle = new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                    new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = OnPlatformValue(default(Thickness), new Thickness(0, 12)) }
                }
            };

            var inputRowLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            };

            Resources = new ResourceDictionary
            {
                { "TabTextColorConverter", tabTextColorConverter },
                { "TabBackgroundColorConverter", tabBackgroundColorConverter },
                { "TemplateBlockStyle", templateBlockStyle },
                { "TemplateBlockTextStyle", templateBlockTextStyle },
                { "InputRowStyle", inputRowStyle },
                { "InputRowLabelStyle", inputRowLabelStyle }
            };

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Title = "Verlof aanvragen";

            ContentView CreateTemplateBlock(int column, string text, string isSelectedPath, string tabName)
            {
                var label = new Label { Text = text, Style = templateBlockTextStyle };
                label.SetBinding(Label.TextColorProperty, new Binding(isSelectedPath, converter: tabTextColorConverter));

                var tap = new TapGestureRecognizer { CommandParameter = tabName };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectTabCommand");

                var block = new ContentView { Style = templateBlockStyle, Content = label };
                block.SetBinding(VisualElement.BackgroundColorProperty, new Binding(isSelectedPath, converter: tabBackgroundColorConverter));
                block.GestureRecognizers.Add(tap);
                Grid.SetColumn(block, column);
                return block;
            }

            ContentView CreateSpacerBlock(int column)
            {
                var spacer = new ContentView { BackgroundColor = Color.White };
                Grid.SetColumn(spacer, column);
                return spacer;
            }

            ContentView CreateSeparator()
            {
                return new ContentView { Style = GetResource<Style>("EndSeparatorStyle") };
            }

            Label CreateRowLabel(string text)
            {
                return new Label { Text = text, Style = inputRowLabelStyle };
            }

            StackLayout CreateInputRow(params View[] children)
            {
                var row = new StackLayout { Style = inputRowStyle };
                foreach (var child in children)
                {
                    row.Children.Add(child);
                }
                return row;
            }

            StackLayout CreateVisibleSection(string isVisiblePath, View row)
            {
                var section = new StackLayout();
                section.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
                section.Children.Add(row);
                section.Children.Add(CreateSeparator());
                return section;
            }

            EventToCommandBehavior CreateEventBehavior(string eventName, string commandPath)
            {
                var behavior = new EventToCommandBehavior { EventName = eventName };
                behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
                return behavior;
            }

            BorderlessDatePicker CreateDatePicker(string datePath)
            {
                var picker = new BorderlessDatePicker
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Format = "dd-MM-yyyy"
                };
                picker.SetBinding(DatePicker.DateProperty, datePath);
                picker.SetValue(BorderlessDatePicker.AlignRightProperty, true);
                picker.Behaviors.Add(CreateEventBehavior("DateSelected", "DateRangeChangedCommand"));
                return picker;
            }

            BorderlessTimePicker CreateTimePicker(string timePath)
            {
                var picker = new BorderlessTimePicker
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Format = "HH:mm"
                };
                picker.SetBinding(TimePicker.TimeProperty, timePath);
                picker.SetValue(BorderlessTimePicker.AlignRightProperty, true);
                picker.Margin = new Thickness(0, 0, 4, 0);
                return picker;
            }

            Label CreateHourUnitLabel()
            {
                return new Label
                {
                    Text = "uur",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
            }

            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(24),
                Spacing = 4,
                BackgroundColor = GetResource<Color>("TopperBackgroundColor")
            };
            header.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("TopperTextColor"),
                Text = "Nieuwe aanvraag"
            });
            header.Children.Add(new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = GetResource<Color>("TopperTextColor"),
                Text = "Kies een periode waar je verlof voor wilt opnemen",
                Style = GetResource<Style>("DefaultFontSize")
            });

            var tabGrid = new Grid();
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            tabGrid.Children.Add(CreateTemplateBlock(0, "Deel van een dag", "IsPartOfDayTemplate", "PartOfDay"));
            tabGrid.Children.Add(CreateSpacerBlock(1));
            tabGrid.Children.Add(CreateTemplateBlock(2, "Eén dag", "IsFullDayTemplate", "FullDay"));
            tabGrid.Children.Add(CreateSpacerBlock(3));
            tabGrid.Children.Add(CreateTemplateBlock(4, "Meerdere dagen", "IsMultipleDaysTemplate", "MultipleDays"));

            var form = new StackLayout
            {
                Padding = OnPlatformValue(new Thickness(16), new Thickness(16, 4, 16, 16))
            };

            var customerPicker = new BorderlessPicker
            {
                Title = "Selecteer een werkgever",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            customerPicker.SetBinding(Picker.ItemsSourceProperty, "CustomerNames");
            customerPicker.SetBinding(Picker.SelectedItemProperty, "SelectedCustomerName");
            customerPicker.SetValue(BorderlessPicker.AlignRightProperty, true);
            form.Children.Add(CreateVisibleSection("ShowCustomerSelect",
                CreateInputRow(CreateRowLabel("Werkgever"), customerPicker)));

            var leaveTypePicker = new BorderlessPicker
            {
                Title = "Selecteer een verlofsoort",
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            leaveTypePicker.SetBinding(Picker.ItemsSourceProperty, "LeaveTypeNames");
            leaveTypePicker.SetBinding(Picker.SelectedItemProperty, "SelectedLeaveTypeName");
            leaveTypePicker.SetBinding(VisualElement.IsVisibleProperty, "ShowLeaveTypeSelect");
            leaveTypePicker.SetValue(BorderlessPicker.AlignRightProperty, true);
            form.Children.Add(CreateVisibleSection("ShowLeaveTypeSelect",
                CreateInputRow(CreateRowLabel("Verlofsoort"), leaveTypePicker)));

            var startDateLabel = new Label { Style = inputRowLabelStyle };
            startDateLabel.SetBinding(Label.TextProperty, new Binding("ShowEndDate",
                converter: GetResource<IValueConverter>("SwitchConverter"),
                converterParameter: "string==Startdatum::Datum"));
            form.Children.Add(CreateInputRow(startDateLabel, CreateDatePicker("FromDate")));
            form.Children.Add(CreateSeparator());

            form.Children.Add(CreateVisibleSection("ShowTimes",
                CreateInputRow(CreateRowLabel("Starttijd"), CreateTimePicker("FromTime"), CreateHourUnitLabel())));

            form.Children.Add(CreateVisibleSection("ShowEndDate",
                CreateInputRow(CreateRowLabel("Einddatum"), CreateDatePicker("ToDate"))));

            form.Children.Add(CreateVisibleSection("ShowTimes",
                CreateInputRow(CreateRowLabel("Eindtijd"), CreateTimePicker("ToTime"), CreateHourUnitLabel())));

            var reasonEditor = new Editor
            {
                MaxLength = 1000,
                Style = GetResource<Style>("DefaultTextEditorFontSize"),
                IsSpellCheckEnabled = false,
                Keyboard = Keyboard.Default,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            reasonEditor.SetBinding(Editor.TextProperty, "Reason");
            reasonEditor.Behaviors.Add(CreateEventBehavior("Focused", "ReasonFocusedCommand"));
            reasonEditor.Behaviors.Add(CreateEventBehavior("Completed", "ReasonCompletedCommand"));
            form.Children.Add(reasonEditor);
            form.Children.Add(CreateSeparator());

            var hoursHeader = new StackLayout();
            hoursHeader.SetBinding(VisualElement.IsVisibleProperty, "ShowHours");
            var decimalSeparatorLabel = new Label
            {
                TextColor = GetResource<Color>("NormalTextColor"),
                Margin = new Thickness(0, 16, 0, 0)
            };
            decimalSeparatorLabel.SetBinding(Label.TextProperty, "DecimalSeparatorText");
            hoursHeader.Children.Add(decimalSeparatorLabel);
            form.Children.Add(hoursHeader);

            var hoursView = new RepeaterView();
            hoursView.SetBinding(RepeaterView.ItemsSourceProperty, "Hours");
            hoursView.SetBinding(VisualElement.IsVisibleProperty, "ShowHours");
            hoursView.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(LoadHourTemplate));
            form.Children.Add(hoursView);

            var addLeaveButton = new Button { Text = "Verlof aanvragen" };
            addLeaveButton.SetBinding(Button.CommandProperty, "AddLeaveCommand");
            form.Children.Add(addLeaveButton);

            var page = new StackLayout { BackgroundColor = Color.White };
            page.Children.Add(header);
            page.Children.Add(tabGrid);
            page.Children.Add(form);

            Content = new ScrollView { Content = page };
        }

        /// <summary>
        /// Throws if the key is missing from the application resources or holds another type; every
        /// lookup here runs in the constructor, so a missing key fails page creation.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static T OnPlatformValue<T>(T android, T iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    // Platforms other than Android and iOS get default(T), such as 0 for a font
                    // size or a zero Thickness.
                    return default(T);
            }
        }
    }
}
