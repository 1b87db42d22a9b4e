// Stand-in for the platform's XAML framework (Windows.UI, Windows.UI.Xaml and its Controls, Data, Media,
// Media.Imaging namespaces): the element tree, values and colours that the parts' code reads and sets. Nothing
// is drawn; the typed commands of the phone stand-in read the tree instead.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Core;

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
    }
}

namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1,
    }

    public class DependencyObject
    {
        public CoreDispatcher Dispatcher => CoreApplication.MainView.CoreWindow.Dispatcher;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }

        public object DataContext { get; set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public sealed class Window
    {
        private static readonly Lazy<Window> Instance = new Lazy<Window>(() => new Window());

        public static Window Current => Instance.Value;

        public UIElement Content { get; set; }

        /// <summary>A phone screen in view pixels.</summary>
        public Rect Bounds => new Rect(0, 0, 480, 800);

        public CoreDispatcher Dispatcher => CoreApplication.MainView.CoreWindow.Dispatcher;
    }

    /// <summary>A timer whose Tick runs on the UI thread.</summary>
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
            _timer = new Timer(_ => dispatcher.Post(() => { if (_timer != null) Tick?.Invoke(this, null); }), null, Interval, Interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    using Windows.UI.Xaml.Media;

    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        public Frame Frame { get; internal set; }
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

    public class Frame : Control
    {
        public object Content { get; private set; }

        public IList<PageStackEntry> BackStack { get; } = new List<PageStackEntry>();

        private PageStackEntry _current;

        public bool Navigate(Type sourcePageType, object parameter)
        {
            var page = (Page)Activator.CreateInstance(sourcePageType);
            page.Frame = this;
            if (_current != null) BackStack.Add(_current);
            _current = new PageStackEntry(sourcePageType, parameter);
            Content = page;
            return true;
        }
    }

    /// <summary>Plays a sound: prints one line naming it.</summary>
    public class MediaElement : FrameworkElement
    {
        private string _source;

        public AudioCategory AudioCategory { get; set; }

        public void SetSource(IRandomAccessStream stream, string mimeType)
        {
            _source = (((RandomAccessStream)stream).Stream as global::System.IO.FileStream)?.Name ?? mimeType;
        }

        public void Play()
        {
            DeviceHub.Stubs.PhoneRoot.Print("sound: " + _source);
        }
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

namespace Windows.UI.Xaml.Media
{
    public enum AudioCategory
    {
        Other = 0,
        ForegroundOnlyMedia = 1,
        BackgroundCapableMedia = 2,
    }

    public class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString() => Color.ToString();
    }

    public class ImageSource : DependencyObject
    {
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public IAsyncAction SetSourceAsync(IRandomAccessStream streamSource)
        {
            return AsyncAction.Done();
        }
    }

    /// <summary>An image by its address; nothing is decoded or drawn.</summary>
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public int DecodePixelHeight { get; set; }

        public int DecodePixelWidth { get; set; }

        public override string ToString() => UriSource?.ToString() ?? string.Empty;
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
}

namespace Windows.UI.Xaml.Input
{
    public sealed class TappedRoutedEventArgs
    {
        public bool Handled { get; set; }
    }
}

namespace Windows.UI.Xaml.Media.Animation
{
    public sealed class Storyboard
    {
        public event EventHandler<object> Completed;

        /// <summary>Nothing is drawn: the animation ends at once.</summary>
        public void Begin()
        {
            Completed?.Invoke(this, null);
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    public class FlyoutBase : DependencyObject
    {
    }
}
