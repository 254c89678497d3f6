// The phone's text screen and its commands (see README): what the user sees and where they tap.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
    public sealed partial class Phone
    {
        /// <summary>
        /// Carries out one command line and returns the screen after it.
        /// </summary>
        public string Execute(string commandLine)
        {
            var parts = commandLine.Trim().Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            string reply = null;
            Run(() => reply = Command(parts[0].ToLowerInvariant(), argument));
            return reply ?? Screen();
        }

        public string Screen()
        {
            string screen = null;
            Run(() => screen = string.Join(Environment.NewLine, Lines().Select(l => l.Text)));
            notices.Clear();
            return screen;
        }

        private string Command(string command, string argument)
        {
            switch (command)
            {
                case "screen":
                    return null;
                case "tap":
                    if (!Find(Lines(), argument).Any(Tap))
                    {
                        throw new ArgumentException("Niets om te tikken: " + argument);
                    }

                    return null;
                case "type":
                    return Input<InputView>(argument, false, (view, value) =>
                    {
                        // The whole value is set in one step and Completed is always raised,
                        // whereas on a device the text changes key by key and an Entry raises
                        // Completed only when the user presses the keyboard's action key.
                        view.Text = value;
                        (view as Entry)?.SendCompleted();
                        (view as Editor)?.SendCompleted();
                    });
                case "pick":
                    return Input<Picker>(argument, false, (picker, value) =>
                    {
                        var index = picker.Items.IndexOf(value);
                        picker.SelectedIndex = index >= 0 ? index : throw new ArgumentException("Geen keuze: " + value);
                    });
                case "date":
                    return Input<DatePicker>(argument, true, (picker, value) => picker.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                case "time":
                    return Input<TimePicker>(argument, true, (picker, value) => picker.Time = TimeSpan.ParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture));
                case "menu":
                    ((MasterDetailPage)forms.MainPage).IsPresented = true;
                    return null;
                case "back":
                    activity.OnBackPressed();
                    return null;
                case "offline":
                case "online":
                    CrossConnectivity.Current.SetConnected(command == "online");
                    return null;
                case "sleep":
                    MoveToBackground();
                    return null;
                case "resume":
                    activity.OnRestart();
                    activity.OnStart();
                    ForEachCallback(c => c.OnActivityStarted(activity));
                    activity.OnResume();
                    ForEachCallback(c => c.OnActivityResumed(activity));
                    return null;
                case "push":
                    var data = new Dictionary<string, object> { { FirebasePushNotificationManager.NotificationExtra, argument } };
                    CrossFirebasePushNotification.Current.ReceiveNotification(data);
                    var intent = new Intent();
                    intent.Extras[FirebasePushNotificationManager.NotificationExtra] = argument;
                    // Android pauses the activity before OnNewIntent and resumes it afterwards;
                    // here the intent arrives while the activity stays resumed, and the same
                    // command also acts as the user opening the notification.
                    activity.OnNewIntent(intent);
                    return null;
                case "boot":
                    KillProcess();
                    StartProcess();
                    Broadcast(new Intent(Intent.ActionBootCompleted));
                    return null;
                case "restart":
                    KillProcess();
                    LaunchOnMainThread();
                    return null;
                case "services":
                    return "Diensten: " + string.Join(", ", RunningServices);
                default:
                    throw new ArgumentException("Onbekend commando: " + command);
            }
        }

        private class Line
        {
            public string Text;
            public string Key;
            public Element Element;
            public Action Tap;
        }

        private Page ShownPage()
        {
            var page = forms?.MainPage;
            while (true)
            {
                if (page is MasterDetailPage masterDetail)
                {
                    page = masterDetail.IsPresented ? masterDetail.Master : masterDetail.Detail;
                }
                else if (page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        private List<Line> Lines()
        {
            var lines = new List<Line>();
            var page = ShownPage();
            if (page == null)
            {
                lines.Add(new Line { Text = "(geen app geopend)" });
            }
            else
            {
                lines.Add(new Line { Text = $"== {page.Title} ==" });
                foreach (var item in page.ToolbarItems)
                {
                    lines.Add(new Line { Text = $"(toolbar: {item.Text})", Key = item.Text, Tap = ((IMenuItemController)item).Activate });
                }

                Add(lines, (page as ContentPage)?.Content);
            }

            if (alert != null)
            {
                var open = alert;
                lines.Add(new Line { Text = $"[alert] {open.Title}: {open.Message}" });
                if (open.Accept != null)
                {
                    lines.Add(new Line { Text = $"[{open.Accept}]", Key = open.Accept, Tap = () => { alert = null; open.SetResult(true); } });
                }

                lines.Add(new Line { Text = $"[{open.Cancel}]", Key = open.Cancel, Tap = () => { alert = null; open.SetResult(false); } });
            }

            lines.AddRange(notices.Select(n => new Line { Text = n }));
            return lines;
        }

        private void Add(List<Line> lines, Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            switch (element)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString();
                    if (!string.IsNullOrEmpty(text))
                    {
                        lines.Add(new Line { Text = text, Key = text, Element = label });
                    }

                    return;
                case Button button:
                    lines.Add(new Line { Text = $"[{button.Text}]", Key = button.Text, Element = button, Tap = button.SendClicked });
                    return;
                case Entry entry:
                    lines.Add(new Line { Text = $"[{entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]", Element = entry });
                    return;
                case Editor editor:
                    lines.Add(new Line { Text = $"[{editor.Text}]", Element = editor });
                    return;
                case Picker picker:
                    lines.Add(new Line { Text = $"[{picker.Title}: {picker.SelectedItem}]", Element = picker });
                    return;
                case DatePicker datePicker:
                    lines.Add(new Line { Text = datePicker.Date.ToString(datePicker.Format), Element = datePicker });
                    return;
                case TimePicker timePicker:
                    lines.Add(new Line { Text = DateTime.Today.Add(timePicker.Time).ToString(timePicker.Format), Element = timePicker });
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        lines.Add(new Line { Text = "(laden...)" });
                    }

                    return;
                case Image image:
                    if (image.GestureRecognizers.Any() && image.Source is FileImageSource file)
                    {
                        lines.Add(new Line { Text = $"[{file.File}]", Key = file.File, Element = image });
                    }

                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        var index = i;
                        var row = new List<Line>();
                        if (cell is TextCell textCell)
                        {
                            row.Add(new Line { Text = textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? string.Empty : " - " + textCell.Detail) });
                        }
                        else
                        {
                            Add(row, (cell as ViewCell)?.View);
                        }

                        var rowText = string.Join(" | ", row.Select(r => r.Text));
                        lines.Add(new Line { Text = "- " + rowText, Key = rowText, Tap = () => list.NotifyRowTapped(index, cell) });
                    }

                    return;
            }

            var children = new List<Line>();
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Add(children, child);
            }

            // A horizontal row of plain texts reads as one line.
            if (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal && children.Count > 1
                && stack.Children.All(c => c is Label))
            {
                var text = string.Join(" ", children.Select(c => c.Text));
                lines.Add(new Line { Text = text, Key = text, Element = children[0].Element });
                return;
            }

            lines.AddRange(children);
        }

        /// <summary>
        /// Lines showing exactly the text first, then lines that contain it.
        /// </summary>
        private static IEnumerable<Line> Find(List<Line> lines, string text)
        {
            return lines.Where(l => string.Equals(l.Key?.Trim(), text, StringComparison.OrdinalIgnoreCase))
                .Concat(lines.Where(l => l.Key != null && l.Key.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// A tap on an element without its own action goes to the nearest element around it that
        /// takes taps.
        /// </summary>
        private static bool Tap(Line line)
        {
            if (line.Tap != null)
            {
                line.Tap();
                return true;
            }

            for (var element = line.Element; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the input named by the first words of the argument (its placeholder, title or
        /// text, else the label beside it in its row) and gives it the rest.
        /// </summary>
        private string Input<T>(string argument, bool valueIsLastWord, Action<T, string> set) where T : View
        {
            var words = argument.Split(' ');
            for (var count = valueIsLastWord ? words.Length - 1 : 1; count < words.Length; count++)
            {
                var field = string.Join(" ", words.Take(count));
                var input = Visible((ShownPage() as ContentPage)?.Content).OfType<T>().FirstOrDefault(v => Names(v).Contains(field, StringComparer.OrdinalIgnoreCase));
                if (input != null)
                {
                    set(input, string.Join(" ", words.Skip(count)));
                    return null;
                }
            }

            throw new ArgumentException("Geen veld gevonden in: " + argument);
        }

        private static IEnumerable<string> Names(View view)
        {
            yield return (view as Entry)?.Placeholder;
            yield return (view as Picker)?.Title;
            yield return (view as Editor)?.Text;
            if (view.Parent is Layout<View> row)
            {
                foreach (var label in row.Children.OfType<Label>())
                {
                    yield return label.Text;
                }
            }
        }

        private static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }

            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
