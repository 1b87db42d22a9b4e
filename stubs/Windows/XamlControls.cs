// Stand-in for the platform's XAML controls (Windows.UI.Xaml.Controls and .Controls.Primitives), the input and
// navigation event arguments (Windows.UI.Xaml.Input, Windows.UI.Xaml.Navigation). Controls keep their values and
// raise their events when their cause happens: a Selector's SelectionChanged when its selection changes, a
// TextBox's TextChanged when its text does, a Frame's pages their navigation calls. The typed commands of the
// phone stand-in (XamlPhone.cs) are the finger: they set these values and raise Click and Tapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Foundation;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.Stubs
{
    using Windows.UI.Xaml;

    /// <summary>A collection of an element's children: each added child gets the element as its parent (and its
    /// Loaded, once the element is on screen), each removed child loses it.</summary>
    public class ChildCollection<T> : Collection<T>
    {
        private readonly DependencyObject _owner;

        internal ChildCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            XamlTree.Attach(_owner, item);
            OnChanged();
        }

        protected override void SetItem(int index, T item)
        {
            XamlTree.Detach(_owner, this[index]);
            base.SetItem(index, item);
            XamlTree.Attach(_owner, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            XamlTree.Detach(_owner, item);
            OnChanged();
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items) XamlTree.Detach(_owner, item);
            OnChanged();
        }

        internal Action Changed { get; set; }

        private void OnChanged() => Changed?.Invoke();
    }
}

namespace Windows.UI.Xaml.Input
{
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public sealed class TappedRoutedEventArgs : RoutedEventArgs
    {
        public TappedRoutedEventArgs()
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void HoldingEventHandler(object sender, HoldingRoutedEventArgs e);

    public sealed class HoldingRoutedEventArgs : RoutedEventArgs
    {
        internal HoldingRoutedEventArgs()
        {
        }

        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);

    public sealed class KeyRoutedEventArgs : RoutedEventArgs
    {
        internal KeyRoutedEventArgs(global::Windows.System.VirtualKey key)
        {
            Key = key;
        }

        public global::Windows.System.VirtualKey Key { get; }

        public bool Handled { get; set; }
    }

    public delegate void PointerEventHandler(object sender, PointerRoutedEventArgs e);

    public sealed class PointerRoutedEventArgs : RoutedEventArgs
    {
        internal PointerRoutedEventArgs()
        {
        }

        public bool Handled { get; set; }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationMode
    {
        New = 0,
        Back = 1,
        Forward = 2,
        Refresh = 3,
    }

    public enum NavigationCacheMode
    {
        Disabled = 0,
        Required = 1,
        Enabled = 2,
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(object content, object parameter, Type sourcePageType, NavigationMode navigationMode)
        {
            Content = content;
            Parameter = parameter;
            SourcePageType = sourcePageType;
            NavigationMode = navigationMode;
        }

        public object Content { get; }

        public object Parameter { get; }

        public Type SourcePageType { get; }

        public NavigationMode NavigationMode { get; }
    }

    public sealed class NavigatingCancelEventArgs
    {
        internal NavigatingCancelEventArgs(Type sourcePageType, object parameter, NavigationMode navigationMode)
        {
            SourcePageType = sourcePageType;
            Parameter = parameter;
            NavigationMode = navigationMode;
        }

        public bool Cancel { get; set; }

        public Type SourcePageType { get; }

        public object Parameter { get; }

        public NavigationMode NavigationMode { get; }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    /// <summary>A flyout or menu: shown, it prints one line with its items and waits for `answer N` (back closes it).</summary>
    public class FlyoutBase : DependencyObject, IOpenDialog
    {
        private static readonly DependencyProperty AttachedFlyoutProperty =
            DependencyProperty.Register("AttachedFlyout", typeof(FlyoutBase), typeof(FlyoutBase), new PropertyMetadata(null));

        private bool _isOpen;

        /// <summary>The flyout an element carries (the XAML attached property FlyoutBase.AttachedFlyout); its items take
        /// the element's data context.</summary>
        public static void SetAttachedFlyout(FrameworkElement element, FlyoutBase value)
        {
            element.SetValue(AttachedFlyoutProperty, value);
            if (value != null) value.XamlParent = element;
        }

        public static void ShowAttachedFlyout(FrameworkElement flyoutOwner)
        {
            var flyout = (FlyoutBase)flyoutOwner.GetValue(AttachedFlyoutProperty);
            if (flyout == null) throw new ArgumentException("The element has no attached flyout.", nameof(flyoutOwner));
            if (flyout._isOpen) return;
            flyout._isOpen = true;
            XamlTree.RefreshBindings(flyout);
            PhoneRoot.Print(flyout.Describe());
            OpenDialogs.Open(flyout);
        }

        private void Hide()
        {
            if (!_isOpen) return;
            _isOpen = false;
            OpenDialogs.Close(this);
        }

        internal virtual string Describe() => "flyout:";

        /// <summary>The N-th item of a menu is tapped; any answer closes the flyout, -1 (back) only closes it.</summary>
        internal virtual bool Choose(int index) => index < 0;

        bool IOpenDialog.Answer(int index)
        {
            if (!Choose(index)) return false;
            Hide();
            return true;
        }
    }

    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Select(value);
        }

        public object SelectedItem
        {
            get
            {
                var items = ViewItems;
                return _selectedIndex >= 0 && _selectedIndex < items.Count ? items[_selectedIndex] : null;
            }
            set => Select(value == null ? -1 : ViewItems.IndexOf(value));
        }

        internal void Select(int index)
        {
            var items = ViewItems;
            if (index < -1 || index >= items.Count) throw new ArgumentException("No item at index " + index);
            if (index == _selectedIndex) return;
            _selectedIndex = index;
            var added = SelectedItem;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(
                added == null ? new List<object>() : new List<object> { added }) { OriginalSource = this });
        }

        /// <summary>The selection a control starts with, before anyone picks: no SelectionChanged.</summary>
        internal void SelectInitially(int index)
        {
            _selectedIndex = index;
        }

        internal override void OnItemsChanged()
        {
            // Only an index past the end is cleared, and no SelectionChanged is raised; inserting
            // or removing items before it leaves the index pointing at a different item, whereas
            // the platform keeps the selection on the same item and raises SelectionChanged when
            // that item is removed.
            if (_selectedIndex >= ViewItems.Count) _selectedIndex = -1;
        }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A finger's tap: the button's own action, then Click.</summary>
        internal virtual void OnTap()
        {
            RaiseClick();
        }

        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        internal override void OnTap()
        {
            IsChecked = IsChecked != true;
            RaiseClick();
        }
    }

    public class RangeBase : Control
    {
        /// <summary>
        /// This is a plain value, not kept between a minimum and a maximum and not announced by a
        /// ValueChanged event; the platform's RangeBase does both.
        /// </summary>
        public double Value { get; set; }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public sealed class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList<object> addedItems)
        {
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }

    public enum ListViewSelectionMode
    {
        None = 0,
        Single = 1,
    }

    public enum SelectionMode
    {
        Single = 0,
    }

    public sealed class UIElementCollection : ChildCollection<UIElement>
    {
        internal UIElementCollection(DependencyObject owner)
            : base(owner)
        {
        }
    }

    public sealed class ItemCollection : ChildCollection<object>
    {
        internal ItemCollection(DependencyObject owner)
            : base(owner)
        {
        }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;

        public bool IsTabStop { get; set; } = true;

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }

        public double FontSize { get; set; } = 15;
    }

    [ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        private object _content;

        internal override IEnumerable<object> XamlChildren
        {
            get { if (_content != null) yield return _content; }
        }

        public object Content
        {
            get => _content;
            set
            {
                if (ReferenceEquals(_content, value)) return;
                XamlTree.Detach(this, _content);
                _content = value;
                XamlTree.Attach(this, value);
            }
        }

        public TransitionCollection ContentTransitions { get; set; }
    }

    [ContentProperty(Name = "Content")]
    public class UserControl : Control
    {
        private UIElement _content;

        internal override IEnumerable<object> XamlChildren
        {
            get { if (_content != null) yield return _content; }
        }

        public UIElement Content
        {
            get => _content;
            set
            {
                if (ReferenceEquals(_content, value)) return;
                XamlTree.Detach(this, _content);
                _content = value;
                XamlTree.Attach(this, value);
            }
        }
    }

    public class Page : UserControl
    {
        private AppBar _bottomAppBar;

        internal override IEnumerable<object> XamlChildren => _bottomAppBar == null ? base.XamlChildren : base.XamlChildren.Concat(new object[] { _bottomAppBar });

        public Frame Frame { get; internal set; }

        public NavigationCacheMode NavigationCacheMode { get; set; }

        public AppBar BottomAppBar
        {
            get => _bottomAppBar;
            set
            {
                if (ReferenceEquals(_bottomAppBar, value)) return;
                XamlTree.Detach(this, _bottomAppBar);
                _bottomAppBar = value;
                XamlTree.Attach(this, value);
            }
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void DoNavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);

        internal void DoNavigatingFrom(NavigatingCancelEventArgs e) => OnNavigatingFrom(e);

        internal void DoNavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }

    public sealed class PageStackEntry
    {
        internal PageStackEntry(Type sourcePageType, object parameter)
        {
            SourcePageType = sourcePageType;
            Parameter = parameter;
        }

        public Type SourcePageType { get; }

        public object Parameter { get; }
    }

    /// <summary>Shows pages: Navigate creates the page (or takes the cached one), calls the pages' navigation
    /// overrides in the platform's order and keeps the back stack.</summary>
    public class Frame : ContentControl
    {
        private readonly Dictionary<Type, Page> _requiredCache = new Dictionary<Type, Page>();
        private readonly List<Page> _enabledCache = new List<Page>();
        private PageStackEntry _current;

        public IList<PageStackEntry> BackStack { get; } = new List<PageStackEntry>();

        public int BackStackDepth => BackStack.Count;

        public bool CanGoBack => BackStack.Count > 0;

        public int CacheSize { get; set; } = 10;

        public event NavigatedEventHandler Navigated;

        public bool Navigate(Type sourcePageType) => Navigate(sourcePageType, null);

        public bool Navigate(Type sourcePageType, object parameter)
        {
            if (sourcePageType == null) throw new ArgumentNullException(nameof(sourcePageType));
            return Go(sourcePageType, parameter, NavigationMode.New);
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("The frame cannot go back.");
            var entry = BackStack[BackStack.Count - 1];
            Go(entry.SourcePageType, entry.Parameter, NavigationMode.Back);
        }

        private bool Go(Type pageType, object parameter, NavigationMode mode)
        {
            var oldPage = Content as Page;
            if (oldPage != null)
            {
                var navigating = new NavigatingCancelEventArgs(pageType, parameter, mode);
                oldPage.DoNavigatingFrom(navigating);
                if (navigating.Cancel) return false;
            }

            var page = CachedPage(pageType) ?? Create(pageType);
            page.Frame = this;
            Keep(page);

            // As on the platform, the back stack is up to date before the pages hear of the navigation: the page
            // left can take itself off it in OnNavigatedFrom, the new page finds its depth in OnNavigatedTo.
            if (mode == NavigationMode.New && _current != null) BackStack.Add(_current);
            if (mode == NavigationMode.Back) BackStack.RemoveAt(BackStack.Count - 1);
            if (oldPage != null)
            {
                oldPage.DoNavigatedFrom(new NavigationEventArgs(page, parameter, pageType, mode));
            }
            _current = new PageStackEntry(pageType, parameter);
            Content = page;
            var args = new NavigationEventArgs(page, parameter, pageType, mode);
            Navigated?.Invoke(this, args);
            page.DoNavigatedTo(args);
            return true;
        }

        /// <summary>A new page of the type; an exception its constructor throws comes out as itself.</summary>
        private static Page Create(Type pageType)
        {
            try
            {
                return (Page)Activator.CreateInstance(pageType);
            }
            catch (global::System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
            {
                global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private Page CachedPage(Type pageType)
        {
            if (_requiredCache.TryGetValue(pageType, out var page)) return page;
            page = _enabledCache.FirstOrDefault(p => p.GetType() == pageType);
            if (page != null && page.NavigationCacheMode != NavigationCacheMode.Enabled)
            {
                _enabledCache.Remove(page);
                return null;
            }
            return page;
        }

        private void Keep(Page page)
        {
            if (page.NavigationCacheMode == NavigationCacheMode.Required)
            {
                _requiredCache[page.GetType()] = page;
            }
            else if (page.NavigationCacheMode == NavigationCacheMode.Enabled)
            {
                _enabledCache.Remove(page);
                _enabledCache.Add(page);
                while (_enabledCache.Count > Math.Max(CacheSize, 0)) _enabledCache.RemoveAt(0);
            }
        }
    }

    [ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        internal override IEnumerable<object> XamlChildren => Children;

        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        public Brush Background { get; set; }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class Canvas : Panel
    {
        private static readonly DependencyProperty ZIndexProperty =
            DependencyProperty.Register("ZIndex", typeof(int), typeof(Canvas), new PropertyMetadata(0));

        public static void SetZIndex(UIElement element, int value) => element.SetValue(ZIndexProperty, value);
    }

    public class StackPanel : Panel
    {
    }

    public class ScrollViewer : ContentControl
    {
    }

    [ContentProperty(Name = "Inlines")]
    public class TextBlock : FrameworkElement
    {
        private string _text;

        internal override IEnumerable<object> XamlChildren => Inlines;

        public TextBlock()
        {
            Inlines = new ChildCollection<Inline>(this);
        }

        /// <summary>The text: as set, else the text of its runs.</summary>
        public string Text
        {
            get => _text ?? string.Concat(Inlines.OfType<Run>().Select(r => r.Text));
            // Setting Text here leaves Inlines untouched, and once Text is set the getter ignores
            // the runs; on the platform, setting Text replaces the inlines with a single run of
            // that text.
            set => _text = value;
        }

        public IList<Inline> Inlines { get; }

        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;

        public Brush Foreground { get; set; }

        public double FontSize { get; set; } = 15;
    }

    [ContentProperty(Name = "Text")]
    public class TextBox : Control
    {
        private string _text = string.Empty;

        public event TextChangedEventHandler TextChanged;

        /// <summary>The text; a change raises TextChanged once the UI thread is free, as the platform does.</summary>
        public string Text
        {
            get => _text;
            set
            {
                var text = value ?? string.Empty;
                if (text == _text) return;
                _text = text;
                Dispatcher.Post(() => TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this }));
            }
        }

        public string PlaceholderText { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class ToggleSwitch : Control
    {
        private bool _isOn;

        public event RoutedEventHandler Toggled;

        public bool IsOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                Toggled?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }

        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public sealed class ProgressRing : Control
    {
        public bool IsActive { get; set; }
    }

    /// <summary>A list of items: the ones added to Items, or those of ItemsSource where it is set.</summary>
    [ContentProperty(Name = "Items")]
    public class ItemsControl : Control
    {
        private object _itemsSource;

        internal override IEnumerable<object> XamlChildren => (IEnumerable<object>)Containers ?? Items;

        public ItemsControl()
        {
            Items = new ItemCollection(this) { Changed = () => OnItemsChanged() };
        }

        public ItemCollection Items { get; }

        public object ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is global::System.Collections.Specialized.INotifyCollectionChanged oldList) oldList.CollectionChanged -= OnSourceChanged;
                _itemsSource = value;
                if (_itemsSource is global::System.Collections.Specialized.INotifyCollectionChanged newList) newList.CollectionChanged += OnSourceChanged;
                OnItemsChanged();
            }
        }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>The items the list shows.</summary>
        internal IList<object> ViewItems => _itemsSource is IEnumerable source ? source.Cast<object>().ToList() : Items.ToList();

        private readonly Dictionary<object, object> _containers = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        /// <summary>With an item template: the element it built for each item shown (the item its data context), in
        /// order; those of items no longer shown are dropped. Without one: null.</summary>
        internal IList<object> Containers
        {
            get
            {
                if (ItemTemplate?.Build == null) return null;
                var items = ViewItems;
                foreach (var gone in _containers.Keys.Where(key => !items.Any(item => ReferenceEquals(item, key))).ToList())
                {
                    var container = _containers[gone];
                    _containers.Remove(gone);
                    XamlTree.Detach(this, container);
                }
                var shown = new List<object>();
                foreach (var item in items.Where(item => item != null))
                {
                    if (!_containers.TryGetValue(item, out var container))
                    {
                        container = ItemTemplate.Build(item);
                        if (container == null) continue;
                        _containers[item] = container;
                        XamlTree.Attach(this, container);
                    }
                    shown.Add(container);
                }
                return shown;
            }
        }

        /// <summary>The element the item template built for an item, or null.</summary>
        internal object ContainerFor(object item) => item != null && Containers != null && _containers.TryGetValue(item, out var container) ? container : null;

        private void OnSourceChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => OnItemsChanged();

        internal virtual void OnItemsChanged()
        {
        }
    }

    public class ListViewBase : Selector
    {
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;

        public bool IsItemClickEnabled { get; set; }
    }

    public class ListView : ListViewBase
    {
    }

    public class GridView : ListViewBase
    {
    }

    public class ListBox : Selector
    {
        public SelectionMode SelectionMode { get; set; }
    }

    public class ComboBox : Selector
    {
    }

    public class ComboBoxItem : ContentControl
    {
    }

    /// <summary>Pivot items side by side; one is always shown: the first, until another is picked.</summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }

        internal override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && ViewItems.Count > 0) SelectInitially(0);
        }
    }

    public class PivotItem : ContentControl
    {
        private object _header;

        internal override IEnumerable<object> XamlChildren => _header == null ? base.XamlChildren : new[] { _header }.Concat(base.XamlChildren);

        public object Header
        {
            get => _header;
            set
            {
                if (ReferenceEquals(_header, value)) return;
                XamlTree.Detach(this, _header);
                _header = value;
                XamlTree.Attach(this, value);
            }
        }
    }

    public interface ICommandBarElement
    {
    }

    public class AppBar : ContentControl
    {
    }

    [ContentProperty(Name = "PrimaryCommands")]
    public class CommandBar : AppBar
    {
        internal override IEnumerable<object> XamlChildren => base.XamlChildren.Concat(PrimaryCommands);

        public CommandBar()
        {
            PrimaryCommands = new ChildCollection<ICommandBarElement>(this);
        }

        public IList<ICommandBarElement> PrimaryCommands { get; }
    }

    public class IconElement : FrameworkElement
    {
    }

    public enum Symbol
    {
        Accept = 57611,
        Cancel = 57610,
        Delete = 57607,
        Directions = 57544,
        Pin = 57665,
        Target = 57755,
    }

    public sealed class SymbolIcon : IconElement
    {
        public SymbolIcon()
        {
        }

        public SymbolIcon(Symbol symbol)
        {
            Symbol = symbol;
        }

        public Symbol Symbol { get; set; }
    }

    public class AppBarButton : Button, ICommandBarElement
    {
        public string Label { get; set; }

        public IconElement Icon { get; set; }
    }

    public class MenuFlyoutItemBase : Control
    {
    }

    public class MenuFlyoutItem : MenuFlyoutItemBase
    {
        public string Text { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    [ContentProperty(Name = "Items")]
    public sealed class MenuFlyout : FlyoutBase
    {
        public MenuFlyout()
        {
            Items = new ChildCollection<MenuFlyoutItemBase>(this);
        }

        public IList<MenuFlyoutItemBase> Items { get; }

        internal override IEnumerable<object> XamlChildren => Items;

        /// <summary>The items a person sees: the visible ones, numbered from 0.</summary>
        private List<MenuFlyoutItem> Shown => Items.OfType<MenuFlyoutItem>().Where(item => item.Visibility == Visibility.Visible).ToList();

        internal override string Describe() => "menu: " + string.Join(" ", Shown.Select((item, i) => "[" + i + "] " + item.Text));

        internal override bool Choose(int index)
        {
            if (index < 0) return true;
            var items = Shown;
            if (index >= items.Count) return false;
            items[index].RaiseClick();
            return true;
        }
    }

    public class DataTemplateSelector
    {
        protected virtual DataTemplate SelectTemplateCore(object item, DependencyObject container) => null;
    }

    /// <summary>Plays a sound: prints one line naming it.</summary>
    public class MediaElement : FrameworkElement
    {
        private string _source;

        public AudioCategory AudioCategory { get; set; }

        public void SetSource(global::Windows.Storage.Streams.IRandomAccessStream stream, string mimeType)
        {
            _source = (((global::Windows.Storage.Streams.RandomAccessStream)stream).Stream as global::System.IO.FileStream)?.Name ?? mimeType;
        }

        public void Play()
        {
            PhoneRoot.Print("sound: " + _source);
        }
    }
}
