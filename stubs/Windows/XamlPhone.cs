// Stand-in for the phone around a XAML app (what Application.Start does on the phone): makes the window and the UI
// thread, creates the app on it, activates it from the command line as the phone would (no argument: a launch from
// the app's tile; `--tile ID ARGS`: from a secondary tile; `scheme:...`: a protocol activation; any other text: the
// launch arguments a toast or tile passes), shows the window, then takes the person's typed commands on standard
// input, one a line, each once the UI thread has run all the work queued so far, until end of input or `quit`; then
// the app leaves the screen and is suspended. The commands are the screen and the finger:
//   screen              the current page's type and each named element: type, text, checked, value, enabled, visibility, items
//   tap NAME            Click for buttons, app-bar buttons, check boxes, hyperlinks; else Tapped (bubbling up)
//   hold NAME           a long press: Holding (bubbling up), e.g. to open an item's menu
//   type NAME TEXT      text into a TextBox (TextChanged, then KeyUp for the last key)
//   toggle NAME         a ToggleSwitch (Toggled)
//   toggle NAME INDEX   the check box of an item of a list (its template's CheckBox, two-way bound to the item)
//   pick NAME INDEX     an item of a list, grid, combo box or pivot (SelectionChanged)
//   answer N            the N-th command of the open message dialog, content dialog or menu
//   back                the hardware back button (closes an open dialog with its cancel command)
//   hide / show         the window goes out of sight and back (VisibilityChanged)
//   quit                ends the session
// A NAME is an x:Name of the page; an element of a user control on it is also OUTER.NAME; the element a list's item
// template built for its I-th item is LIST[I], and the names inside it LIST[I].NAME. Bound values ({Binding}) are
// read again before each command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;
using Windows.Phone.UI.Input;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;

namespace DeviceHub.Stubs
{
    public static class Phone
    {
        /// <summary>How long the UI thread must stay without work before a command runs.</summary>
        private static readonly TimeSpan Settle = TimeSpan.FromMilliseconds(150);

        /// <summary>How long suspension waits for the app's deferrals.</summary>
        private static readonly TimeSpan SuspendDeadline = TimeSpan.FromSeconds(10);

        private static volatile bool _exitRequested;

        /// <summary>The app session under way (counted from one), or 0 once it has ended: a suspended or ended app
        /// runs no timers.</summary>
        internal static volatile int Session;

        private static int _sessions;
        private static int _reporting;

        static Phone()
        {
            CoreDispatcher.UnhandledException += Report;
        }

        /// <summary>Application.Exit: the session ends after the current command.</summary>
        internal static void RequestExit()
        {
            _exitRequested = true;
        }

        /// <summary>Starts the app as the phone does and runs the typed commands; returns the program's exit code.</summary>
        public static int Run(Func<Application> createApp, string[] args, TextReader commands)
        {
            if (createApp == null) throw new ArgumentNullException(nameof(createApp));
            var dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            _exitRequested = false;
            Session = ++_sessions;
            Window.Reset();
            HardwareButtons.Reset();
            // The phone's image carries the OEM's shared public folder, which the app opens on start.
            Directory.CreateDirectory(PhoneRoot.Map(@"c:\Data\SharedData\OEM\Public\Nokia"));

            Application app = null;
            try
            {
                dispatcher.Invoke(() => app = createApp());
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }

            var activation = Activation(args ?? new string[0]);
            OnUiThread(dispatcher, () =>
            {
                if (activation is LaunchActivatedEventArgs launch) app.DoLaunched(launch);
                else app.DoActivated(activation);
            });

            // Typed commands a person sees as they type; read from a file or pipe, each is told before its output.
            var echo = !ReferenceEquals(commands, Console.In) || Console.IsInputRedirected;
            while (!_exitRequested)
            {
                dispatcher.WaitIdle(Settle);
                if (_exitRequested) break;
                var line = commands.ReadLine();
                if (line == null) break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                if (echo) PhoneRoot.Print("> " + line);
                if (line == "quit") break;
                OnUiThread(dispatcher, () => Command(line));
            }

            dispatcher.WaitIdle(Settle);
            if (!_exitRequested) Suspend(dispatcher, app);
            Session = 0;
            return 0;
        }

        /// <summary>The activation the command line stands for.</summary>
        internal static IActivatedEventArgs Activation(string[] args)
        {
            if (args.Length >= 2 && args[0] == "--tile")
            {
                // Without ARGS the tile launches with the arguments it was pinned with.
                var tileArguments = args.Length > 2 ? string.Join(" ", args.Skip(2)) : global::Windows.UI.StartScreen.SecondaryTile.ArgumentsOf(args[1]) ?? string.Empty;
                return new LaunchActivatedEventArgs(args[1], tileArguments);
            }
            var text = string.Join(" ", args);
            if (args.Length == 1 && IsUri(text))
            {
                return new ProtocolActivatedEventArgs(new Uri(text));
            }
            return new LaunchActivatedEventArgs("App", text);
        }

        private static bool IsUri(string text)
        {
            var colon = text.IndexOf(':');
            if (colon < 2 || !char.IsLetter(text[0])) return false;
            if (!text.Take(colon).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.')) return false;
            return Uri.TryCreate(text, UriKind.Absolute, out _);
        }

        /// <summary>The app leaves the screen (VisibilityChanged) and is suspended: Suspending, and its deferrals awaited.</summary>
        private static void Suspend(CoreDispatcher dispatcher, Application app)
        {
            Task done = null;
            OnUiThread(dispatcher, () =>
            {
                Window.Current.SetVisible(false);
                var operation = new SuspendingOperation();
                try
                {
                    app.RaiseSuspending(new SuspendingEventArgs(operation));
                }
                finally
                {
                    done = operation.Done;
                }
            });
            if (done != null && !done.Wait(SuspendDeadline)) Console.Error.WriteLine("suspending: a deferral was not completed in time");
            dispatcher.WaitIdle(Settle);
        }

        private static void OnUiThread(CoreDispatcher dispatcher, Action work)
        {
            try
            {
                dispatcher.Invoke(work);
            }
            catch (Exception ex)
            {
                dispatcher.Invoke(() => Report(ex));
            }
        }

        /// <summary>An exception that UI work did not handle: told on standard error and raised as Application.UnhandledException.</summary>
        private static void Report(Exception exception)
        {
            Console.Error.WriteLine("unhandled exception: " + exception);
            if (Interlocked.Exchange(ref _reporting, 1) == 1) return;
            try
            {
                Application.Current?.RaiseUnhandledException(exception);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("unhandled exception in UnhandledException: " + ex);
            }
            finally
            {
                _reporting = 0;
            }
        }

        private static void Say(string line) => PhoneRoot.Print(line);

        private static void Command(string line)
        {
            var words = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words[0];
            var name = words.Length > 1 ? words[1] : null;
            var rest = words.Length > 2 ? words[2] : null;
            // The screen shows what its bindings read now.
            XamlTree.RefreshBindings(Window.Current.Content);
            switch (verb)
            {
                case "screen":
                    Screen();
                    return;
                case "hide":
                    Window.Current.SetVisible(false);
                    return;
                case "show":
                    Window.Current.SetVisible(true);
                    return;
                case "back":
                    Back();
                    return;
                case "answer":
                    Answer(name);
                    return;
                case "tap":
                case "hold":
                case "type":
                case "toggle":
                case "pick":
                    if (name == null)
                    {
                        Say("error: " + verb + " needs an element name");
                        return;
                    }
                    var element = Find(name);
                    if (element == null)
                    {
                        Say("error: no element named " + name + " on " + (CurrentPage()?.GetType().FullName ?? "the screen"));
                        return;
                    }
                    if (!IsShown(element))
                    {
                        Say("error: " + name + " is not on screen");
                        return;
                    }
                    if (element is Control control && !control.IsEnabled)
                    {
                        Say("error: " + name + " is not enabled");
                        return;
                    }
                    if (verb == "tap") Tap(element);
                    else if (verb == "hold") Hold(element);
                    else if (verb == "type") Type(name, element, rest ?? string.Empty);
                    else if (verb == "toggle") Toggle(name, element, rest);
                    else Pick(name, element, rest);
                    return;
                default:
                    Say("error: unknown command " + verb + " (screen, tap, hold, type, toggle, pick, answer, back, hide, show, quit)");
                    return;
            }
        }

        /// <summary>The page on screen: the window's frame's content, or the window's content.</summary>
        private static object CurrentPage()
        {
            var content = Window.Current.Content;
            return content is Frame frame ? frame.Content : content;
        }

        /// <summary>The named elements of the page, with their names (OUTER.NAME inside a user control), in tree order.</summary>
        private static List<KeyValuePair<string, object>> Named()
        {
            var found = new List<KeyValuePair<string, object>>();
            var page = CurrentPage();
            if (page != null) Walk(page, string.Empty, found, true);
            return found;
        }

        private static void Walk(object node, string prefix, List<KeyValuePair<string, object>> found, bool isRoot)
        {
            var name = (node as FrameworkElement)?.Name ?? (node as TextElement)?.Name;
            if (!isRoot && !string.IsNullOrEmpty(name) && (node is UIElement || node is TextElement))
            {
                found.Add(new KeyValuePair<string, object>(prefix + name, node));
            }
            var inner = prefix;
            if (!isRoot && node is FrameworkElement component && component.XamlNames != null)
            {
                // A user control built from its own .xaml: its names are its own, reached through it.
                inner = prefix + (string.IsNullOrEmpty(name) ? component.GetType().Name : name) + ".";
            }
            if (node is ItemsControl list && list.Containers != null)
            {
                // What a list's item template built for each item: LIST[I], its names LIST[I].NAME.
                var containers = list.Containers;
                for (var i = 0; i < containers.Count; i++)
                {
                    var key = prefix + (string.IsNullOrEmpty(name) ? list.GetType().Name : name) + "[" + i + "]";
                    found.Add(new KeyValuePair<string, object>(key, containers[i]));
                    Walk(containers[i], key + ".", found, true);
                }
                return;
            }
            foreach (var child in XamlTree.Children(node))
            {
                if (child != null) Walk(child, inner, found, false);
            }
        }

        /// <summary>The element a NAME means: the one of that full name, else the first on screen whose own name it is.</summary>
        private static object Find(string name)
        {
            var named = Named();
            var exact = named.FirstOrDefault(pair => pair.Key == name);
            if (exact.Value != null) return exact.Value;
            var matches = named.Where(pair => pair.Key.EndsWith("." + name, StringComparison.Ordinal)).Select(pair => pair.Value).ToList();
            return matches.FirstOrDefault(IsShown) ?? matches.FirstOrDefault();
        }

        /// <summary>On screen: visible, and so is each element it is in; in a pivot, only the selected item is shown.</summary>
        private static bool IsShown(object element)
        {
            for (var current = element as DependencyObject; current != null; current = current.XamlParent)
            {
                if (current is UIElement ui && ui.Visibility != Visibility.Visible) return false;
                if (current is PivotItem item && current.XamlParent is Pivot pivot && !ReferenceEquals(pivot.SelectedItem, item)) return false;
            }
            return true;
        }

        private static void Screen()
        {
            var page = CurrentPage();
            Say("page: " + (page?.GetType().FullName ?? "(none)"));
            foreach (var pair in Named())
            {
                Say("  " + pair.Key + "  " + Describe(pair.Value));
            }
            if (OpenDialogs.Top != null) Say("  (a dialog is open: answer N, or back)");
        }

        private static string Describe(object element)
        {
            var parts = new List<string> { element.GetType().Name };
            switch (element)
            {
                case Selector selector:
                    var items = selector.ViewItems.Select(item => ShownText(selector, item) + ItemCheck(selector, item)).ToList();
                    parts.Add("items=[" + string.Join(" | ", items) + "]");
                    parts.Add("selected=" + selector.SelectedIndex);
                    break;
                case ItemsControl itemsControl:
                    parts.Add("items=[" + string.Join(" | ", itemsControl.ViewItems.Select(item => ShownText(itemsControl, item))) + "]");
                    break;
                case ToggleSwitch toggleSwitch:
                    parts.Add("on=" + toggleSwitch.IsOn);
                    break;
                case ToggleButton toggleButton:
                    parts.Add("\"" + Text(toggleButton) + "\"");
                    parts.Add("checked=" + (toggleButton.IsChecked?.ToString() ?? "null"));
                    break;
                case AppBarButton appBarButton:
                    parts.Add("\"" + (appBarButton.Label ?? XamlTree.TextOf(appBarButton.Content)) + "\"");
                    break;
                case PivotItem pivotItem:
                    parts.Add("\"" + XamlTree.TextOf(pivotItem.Header) + "\"");
                    break;
                case TextBlock _:
                case TextBox _:
                case Run _:
                case ContentControl _:
                    parts.Add("\"" + Text(element) + "\"");
                    break;
                case ProgressRing ring:
                    parts.Add("active=" + ring.IsActive);
                    break;
                case RangeBase range:
                    parts.Add("value=" + range.Value);
                    break;
                case Image image:
                    parts.Add("source=" + (image.Source?.ToString() ?? "none"));
                    break;
            }
            if (element is Control control) parts.Add(control.IsEnabled ? "enabled" : "disabled");
            if (element is UIElement ui)
            {
                var visibility = ui.Visibility == Visibility.Visible ? "visible" : "collapsed";
                if (ui.Visibility == Visibility.Visible && !IsShown(ui)) visibility += " (off screen)";
                parts.Add(visibility);
            }
            return string.Join("  ", parts);
        }

        /// <summary>What a list shows of an item: the text of what its item template built, else the item's own.</summary>
        private static string ShownText(ItemsControl list, object item)
        {
            var container = list.ContainerFor(item);
            var text = container == null ? string.Empty : Text(container);
            return text.Length > 0 ? text : ItemText(item);
        }

        private static string Text(object element) => XamlTree.TextOf(element).Replace("\r", " ").Replace("\n", " ");

        private static string ItemText(object item) => item is PivotItem pivotItem
            ? XamlTree.TextOf(pivotItem.Header).Length > 0 ? XamlTree.TextOf(pivotItem.Header) : pivotItem.Name
            : Text(item);

        /// <summary>Moves the focus, as a finger on a control does: LostFocus for the one before, GotFocus for it.</summary>
        private static UIElement _focused;

        private static void Focus(UIElement element)
        {
            if (ReferenceEquals(_focused, element)) return;
            var old = _focused;
            _focused = element;
            old?.RaiseLostFocus(new RoutedEventArgs { OriginalSource = old });
            element.RaiseGotFocus(new RoutedEventArgs { OriginalSource = element });
        }

        private static void Tap(object element)
        {
            if (element is ButtonBase button)
            {
                Focus(button);
                button.OnTap();
                return;
            }
            if (element is Control control) Focus(control);
            // Tapped starts at the element and goes up through the elements it is in until one handles it.
            var args = new TappedRoutedEventArgs { OriginalSource = element };
            for (var current = element as DependencyObject; current != null && !args.Handled; current = current.XamlParent)
            {
                (current as UIElement)?.RaiseTapped(args);
            }
        }

        /// <summary>A long press: Holding starts at the element and goes up until one handles it.</summary>
        private static void Hold(object element)
        {
            if (element is Control control) Focus(control);
            var args = new HoldingRoutedEventArgs { OriginalSource = element };
            for (var current = element as DependencyObject; current != null && !args.Handled; current = current.XamlParent)
            {
                (current as UIElement)?.RaiseHolding(args);
            }
        }

        private static void Type(string name, object element, string text)
        {
            if (!(element is TextBox textBox))
            {
                Say("error: " + name + " is a " + element.GetType().Name + ", not a TextBox");
                return;
            }
            Focus(textBox);
            textBox.Text = text;
            // The keys are let go as the text goes in: KeyUp for the last one (a letter's, digit's or space's key code
            // is its upper-case character; any other key, and the one that clears the box, counts as none).
            var last = text.Length == 0 ? '\0' : char.ToUpperInvariant(text[text.Length - 1]);
            var key = (last >= 'A' && last <= 'Z') || (last >= '0' && last <= '9') || last == ' ' ? last : 0;
            textBox.RaiseKeyUp(new KeyRoutedEventArgs((Windows.System.VirtualKey)key) { OriginalSource = textBox });
        }

        private static void Toggle(string name, object element, string indexText)
        {
            if (indexText != null && element is ItemsControl list)
            {
                ToggleItem(name, list, indexText);
                return;
            }
            switch (element)
            {
                case ToggleSwitch toggleSwitch:
                    Focus(toggleSwitch);
                    toggleSwitch.IsOn = !toggleSwitch.IsOn;
                    return;
                case ToggleButton toggleButton:
                    Focus(toggleButton);
                    toggleButton.OnTap();
                    return;
                default:
                    Say("error: " + name + " is a " + element.GetType().Name + ", not a ToggleSwitch");
                    return;
            }
        }

        /// <summary>The property of an item that its template's check box is bound to two-way (IsChecked="{Binding
        /// P, Mode=TwoWay}"), or null where the template has none.</summary>
        private static string ToggleBinding(ItemsControl list)
        {
            var markup = list.ItemTemplate?.Markup;
            if (markup == null) return null;
            foreach (var box in markup.Descendants())
            {
                var value = (string)box.Attribute("IsChecked") ?? (string)box.Attribute("IsOn");
                if (value == null || !value.StartsWith("{Binding", StringComparison.Ordinal) || !value.Contains("Mode=TwoWay")) continue;
                var path = value.Substring("{Binding".Length).TrimEnd('}').Split(',')[0].Trim();
                if (path.StartsWith("Path=", StringComparison.Ordinal)) path = path.Substring("Path=".Length).Trim();
                return path.Length > 0 ? path : null;
            }
            return null;
        }

        /// <summary>" [x]" or " [ ]": an item's check box, where the list's template has one.</summary>
        private static string ItemCheck(ItemsControl list, object item)
        {
            var path = ToggleBinding(list);
            var property = path == null || item == null ? null : item.GetType().GetProperty(path);
            if (property == null) return string.Empty;
            return property.GetValue(item) is true ? " [x]" : " [ ]";
        }

        /// <summary>A finger on the check box of an item: the item's property it is bound to two-way flips.</summary>
        private static void ToggleItem(string name, ItemsControl list, string indexText)
        {
            var items = list.ViewItems;
            if (!int.TryParse(indexText, out var index) || index < 0 || index >= items.Count)
            {
                Say("error: " + name + " has " + items.Count + " items; toggle " + name + " INDEX (0 to " + (items.Count - 1) + ")");
                return;
            }
            var path = ToggleBinding(list);
            var property = path == null ? null : items[index]?.GetType().GetProperty(path);
            if (property == null || !property.CanWrite || (property.PropertyType != typeof(bool) && property.PropertyType != typeof(bool?)))
            {
                Say("error: the items of " + name + " have no check box");
                return;
            }
            property.SetValue(items[index], !(property.GetValue(items[index]) is true));
        }

        private static void Pick(string name, object element, string indexText)
        {
            if (!(element is Selector selector))
            {
                Say("error: " + name + " is a " + element.GetType().Name + ", not a list, grid, combo box or pivot");
                return;
            }
            var items = selector.ViewItems;
            if (!int.TryParse(indexText, out var index) || index < 0 || index >= items.Count)
            {
                Say("error: " + name + " has " + items.Count + " items; pick " + name + " INDEX (0 to " + (items.Count - 1) + ")");
                return;
            }
            if (selector is ListViewBase list)
            {
                if (list.SelectionMode != ListViewSelectionMode.None) list.Select(index);
                return;
            }
            selector.Select(index);
        }

        private static void Answer(string indexText)
        {
            var dialog = OpenDialogs.Top;
            if (dialog == null)
            {
                Say("error: no dialog is open");
                return;
            }
            if (!int.TryParse(indexText, out var index) || index < 0 || !dialog.Answer(index))
            {
                Say("error: the dialog has no command " + indexText);
            }
        }

        /// <summary>The back button: closes an open dialog; else BackPressed, and where no handler handled it the frame
        /// goes back, or, on the first page, the app leaves the screen.</summary>
        private static void Back()
        {
            var dialog = OpenDialogs.Top;
            if (dialog != null)
            {
                if (!dialog.Answer(-1)) Say("error: the dialog has no cancel command; answer N");
                return;
            }
            if (HardwareButtons.PressBack()) return;
            if (Window.Current.Content is Frame frame && frame.CanGoBack)
            {
                frame.GoBack();
                return;
            }
            Say("back: the app leaves the screen (show brings it back)");
            Window.Current.SetVisible(false);
        }
    }
}
