// Stand-in for the platform's XAML framework core (Windows.UI and Windows.UI.Xaml: colours, dependency objects and
// properties, elements, resources and styles, the Application and its Window, routed events, templates; and
// Windows.UI.Xaml.Markup, Windows.UI.Xaml.Data). Nothing is drawn; the element tree keeps the values the parts set and
// raises the events their causes raise. The rest of the framework: XamlControls.cs (controls, input and navigation
// events), XamlMedia.cs (brushes, transforms, images, storyboards, shapes, text runs), XamlMaps.cs (the map control),
// XamlApp.cs (activation, suspension, status bar, back button), XamlLoader.cs (Application.LoadComponent's reader of
// .xaml) and XamlPhone.cs (Application.Start: the phone's start and typed commands).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public override string ToString() => "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
        public static Color Gray => Color.FromArgb(0xFF, 0x80, 0x80, 0x80);
        public static Color LightGray => Color.FromArgb(0xFF, 0xD3, 0xD3, 0xD3);
        public static Color Transparent => Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF);
        public static Color White => Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
    }
}

namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1,
    }

    public enum FlowDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
    }

    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3,
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3,
    }

    public enum TextWrapping
    {
        NoWrap = 1,
        Wrap = 2,
    }

    public enum GridUnitType
    {
        Auto = 0,
        Pixel = 1,
        Star = 2,
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
        {
            Left = Top = Right = Bottom = uniformLength;
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public override string ToString() => Left + "," + Top + "," + Right + "," + Bottom;
    }

    public struct GridLength
    {
        public GridLength(double pixels)
            : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }

        public GridUnitType GridUnitType { get; }

        public override string ToString() => GridUnitType == GridUnitType.Auto ? "Auto" : GridUnitType == GridUnitType.Star ? Value + "*" : Value.ToString();
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; }
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        internal object DefaultValue { get; }

        internal PropertyChangedCallback PropertyChangedCallback { get; }
    }

    /// <summary>A property whose value each DependencyObject keeps; its change callback runs when SetValue changes it.</summary>
    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata;
        }

        internal string Name { get; }

        internal Type PropertyType { get; }

        internal Type OwnerType { get; }

        internal PropertyMetadata Metadata { get; }

        /// <summary>The value an object has before any is set: the metadata's default, else the type's default.</summary>
        internal object DefaultValue
        {
            get
            {
                if (Metadata?.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public CoreDispatcher Dispatcher => CoreApplication.MainView.CoreWindow.Dispatcher;

        /// <summary>The element this one is placed in (its panel, content host, item list or text block).</summary>
        internal DependencyObject XamlParent { get; set; }

        /// <summary>The elements placed in this one (see XamlTree).</summary>
        internal virtual IEnumerable<object> XamlChildren
        {
            get { yield break; }
        }

        public object GetValue(DependencyProperty dp)
        {
            if (dp == null) throw new ArgumentNullException(nameof(dp));
            lock (_values)
            {
                return _values.TryGetValue(dp, out var value) ? value : dp.DefaultValue;
            }
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (dp == null) throw new ArgumentNullException(nameof(dp));
            object old;
            lock (_values)
            {
                old = _values.TryGetValue(dp, out var current) ? current : dp.DefaultValue;
                _values[dp] = value;
            }
            if (!Equals(old, value)) dp.Metadata?.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs
    {
        public RoutedEventArgs()
        {
        }

        public object OriginalSource { get; internal set; }
    }

    /// <summary>Nothing is laid out, so no element's size changes: these are never raised.</summary>
    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        private SizeChangedEventArgs()
        {
        }
    }

    public class UIElement : DependencyObject
    {
        private Visibility _visibility;

        public Visibility Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public double Opacity { get; set; } = 1.0;

        public bool IsHitTestVisible { get; set; } = true;

        public Transform RenderTransform { get; set; }

        public Point RenderTransformOrigin { get; set; }

        public event TappedEventHandler Tapped;

        public event HoldingEventHandler Holding;

        public event KeyEventHandler KeyUp;

        public event RoutedEventHandler GotFocus;

        public event RoutedEventHandler LostFocus;

        public event PointerEventHandler PointerEntered;

        public event PointerEventHandler PointerExited;

        public event PointerEventHandler PointerCaptureLost;

        /// <summary>Where this element stands relative to another: nothing is laid out, so the two coincide.</summary>
        public GeneralTransform TransformToVisual(UIElement visual) => new MatrixTransform();

        internal void RaiseTapped(TappedRoutedEventArgs e) => Tapped?.Invoke(this, e);

        internal void RaiseHolding(HoldingRoutedEventArgs e) => Holding?.Invoke(this, e);

        internal void RaiseKeyUp(KeyRoutedEventArgs e) => KeyUp?.Invoke(this, e);

        internal void RaiseGotFocus(RoutedEventArgs e) => GotFocus?.Invoke(this, e);

        internal void RaiseLostFocus(RoutedEventArgs e) => LostFocus?.Invoke(this, e);
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;

        public string Name { get; set; }

        /// <summary>The data context: the element's own, else that of the nearest element it is in (through a flyout,
        /// the element the flyout is attached to), as the platform inherits it.</summary>
        public object DataContext
        {
            get
            {
                if (_dataContext != null) return _dataContext;
                for (var parent = XamlParent; parent != null; parent = parent.XamlParent)
                {
                    if (parent is FrameworkElement element) return element.DataContext;
                }
                return null;
            }
            set => _dataContext = value;
        }

        public object Tag { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public DependencyObject Parent => XamlParent;

        public double Width { get; set; } = double.NaN;

        public double Height { get; set; } = double.NaN;

        public double MinHeight { get; set; }

        public Thickness Margin { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        public FlowDirection FlowDirection { get; set; }

        public Style Style { get; set; }

        public event RoutedEventHandler Loaded;

        public event RoutedEventHandler Unloaded;

        /// <summary>Named elements of the .xaml this element was built from, in the order they stand there.</summary>
        internal List<KeyValuePair<string, object>> XamlNames { get; set; }

        /// <summary>The {Binding} attributes of this element (see XamlLoader.cs), or null.</summary>
        internal List<DeviceHub.Stubs.XamlBinding> XamlBindings { get; set; }

        internal bool IsLoaded { get; set; }

        internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal void RaiseUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        /// <summary>The element of this name in the .xaml this element (or the nearest one above it) was built from.</summary>
        internal object FindName(string name)
        {
            for (DependencyObject scope = this; scope != null; scope = scope.XamlParent)
            {
                var names = (scope as FrameworkElement)?.XamlNames;
                if (names == null) continue;
                foreach (var pair in names)
                {
                    if (pair.Key == name) return pair.Value;
                }
                return null;
            }
            return null;
        }
    }

    public sealed class Style
    {
        public Type TargetType { get; set; }
    }

    public class FrameworkTemplate : DependencyObject
    {
        /// <summary>The template's markup as the .xaml holds it.</summary>
        internal global::System.Xml.Linq.XElement Markup { get; set; }

        /// <summary>Builds the markup for one item, with the item as its data context (set by XamlLoader); a list
        /// builds one per item it shows.</summary>
        internal Func<object, object> Build { get; set; }
    }

    public sealed class DataTemplate : FrameworkTemplate
    {
    }

    /// <summary>Resources by key. An application's dictionary also answers the platform's theme resources.</summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        internal bool IsApplicationDictionary { get; set; }

        /// <summary>The phone's theme resources that the parts read (the accent colour: the phone's default, cobalt).</summary>
        private static readonly Dictionary<object, object> ThemeResources = new Dictionary<object, object>
        {
            { "SystemColorControlAccentColor", Color.FromArgb(0xFF, 0x00, 0x50, 0xEF) },
        };

        public new object this[object key]
        {
            get
            {
                if (TryGetValue(key, out var value)) return value;
                if (IsApplicationDictionary && ThemeResources.TryGetValue(key, out value)) return value;
                throw new KeyNotFoundException("No resource with the key " + key);
            }
            set => base[key] = value;
        }
    }

    public delegate void ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
        internal ApplicationInitializationCallbackParams()
        {
        }
    }

    public delegate void SuspendingEventHandler(object sender, SuspendingEventArgs e);

    public delegate void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e);

    public sealed class UnhandledExceptionEventArgs
    {
        internal UnhandledExceptionEventArgs(Exception exception)
        {
            Exception = exception;
            Message = exception?.Message;
        }

        public Exception Exception { get; }

        public string Message { get; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources.IsApplicationDictionary = true;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public event SuspendingEventHandler Suspending;

        public event UnhandledExceptionEventHandler UnhandledException;

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        protected virtual void OnActivated(IActivatedEventArgs args)
        {
        }

        /// <summary>Ends the app: the phone's start stand-in stops reading commands and the program exits.</summary>
        public void Exit()
        {
            DeviceHub.Stubs.Phone.RequestExit();
        }

        /// <summary>The phone's start: see XamlPhone.cs. Reads the command line and typed commands; returns when the app ends.</summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            var arguments = new List<string>(Environment.GetCommandLineArgs());
            if (arguments.Count > 0) arguments.RemoveAt(0);
            Environment.ExitCode = DeviceHub.Stubs.Phone.Run(() =>
            {
                callback(new ApplicationInitializationCallbackParams());
                return Current;
            }, arguments.ToArray(), Console.In);
        }

        /// <summary>Builds the component's tree from its .xaml (see XamlLoader.cs).</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            DeviceHub.Stubs.XamlLoader.Load(component, resourceLocator);
        }

        internal void DoLaunched(LaunchActivatedEventArgs args) => OnLaunched(args);

        internal void DoActivated(IActivatedEventArgs args) => OnActivated(args);

        internal void RaiseSuspending(SuspendingEventArgs e) => Suspending?.Invoke(this, e);

        /// <summary>Raises UnhandledException; true where a handler marked it handled.</summary>
        internal bool RaiseUnhandledException(Exception exception)
        {
            var handler = UnhandledException;
            if (handler == null) return false;
            var args = new UnhandledExceptionEventArgs(exception);
            handler(this, args);
            return args.Handled;
        }
    }

    public delegate void WindowVisibilityChangedEventHandler(object sender, VisibilityChangedEventArgs e);

    /// <summary>The app's one window: its content, its visibility (Activate shows it; the typed commands hide and show it).</summary>
    public sealed class Window
    {
        private static Window _current = new Window();
        private UIElement _content;

        private Window()
        {
        }

        public static Window Current => _current;

        public UIElement Content
        {
            get => _content;
            set
            {
                var old = _content;
                _content = value;
                if (old != null && !ReferenceEquals(old, value)) DeviceHub.Stubs.XamlTree.Unload(old);
                if (value != null && Visible) DeviceHub.Stubs.XamlTree.Load(value);
            }
        }

        /// <summary>A phone screen in view pixels.</summary>
        public Rect Bounds => new Rect(0, 0, 480, 800);

        public CoreDispatcher Dispatcher => CoreApplication.MainView.CoreWindow.Dispatcher;

        public bool Visible { get; private set; }

        public event WindowVisibilityChangedEventHandler VisibilityChanged;

        /// <summary>Brings the window on screen: VisibilityChanged (visible) the first time.</summary>
        public void Activate()
        {
            if (!Visible) SetVisible(true);
        }

        internal void SetVisible(bool visible)
        {
            if (Visible == visible) return;
            Visible = visible;
            if (visible && _content != null) DeviceHub.Stubs.XamlTree.Load(_content);
            VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs(visible));
        }

        /// <summary>A new window for a new start of the app in the same process.</summary>
        internal static void Reset()
        {
            _current = new Window();
        }
    }

    /// <summary>A timer whose Tick runs on the UI thread while the app session that started it runs.</summary>
    public class DispatcherTimer
    {
        private Timer _timer;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled => _timer != null;

        public event EventHandler<object> Tick;

        public void Start()
        {
            Stop();
            var dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            var session = global::DeviceHub.Stubs.Phone.Session;
            _timer = new Timer(_ => dispatcher.Post(() => { if (_timer != null && global::DeviceHub.Stubs.Phone.Session == session) Tick?.Invoke(this, null); }), null, Interval, Interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

namespace Windows.UI.Xaml.Markup
{
    /// <summary>Names the property that an element's content (its child elements in XAML) goes to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name;
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}
