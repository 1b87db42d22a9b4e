// Stand-in for the platform's XAML media (Windows.UI.Xaml.Media: brushes, transforms, image sources; .Imaging;
// .Animation: storyboards and transitions), shapes (Windows.UI.Xaml.Shapes) and text runs (Windows.UI.Xaml.Documents).
// Nothing is drawn or decoded. A storyboard ends as soon as the UI thread is free: its animations leave their
// targets at their end values and Completed is raised.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DeviceHub.Stubs;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml.Media
{
    /// <summary>
    /// Drives the app through scripted sessions the way a person would. Each test writes device
    /// files and settings under the phone root, starts an AppSession and types commands such as
    /// tap, hold, answer, pick, toggle and type. It then checks the printed screen or the lines a
    /// command prints (rpc:, bt:, tile:, launch:). StartWithThree is the usual first step: it lays
    /// down three accessories, marks their set-up done and puts the headset in radio range, so the
    /// app opens on MainPage. Several tests quit and start a second session on the same root to
    /// show that saved data is read back. Others check the settings, tile and device files left
    /// after a session.
    /// </summary>
    public enum AudioCategory
    {
        Other = 0,
        ForegroundOnlyMedia = 1,
        BackgroundCapableMedia = 2,
    }

    public enum Stretch
    {
        None = 0,
        Fill = 1,
        Uniform = 2,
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

    public struct Matrix
    {
        public double OffsetY { get; set; }
    }

    public class GeneralTransform : DependencyObject
    {
    }

    public class Transform : GeneralTransform
    {
    }

    /// <summary>Nothing is laid out: every element stands at the origin, so an element's transform to another is the identity.</summary>
    public sealed class MatrixTransform : Transform
    {
        public Matrix Matrix { get; set; }
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1.0;

        public double ScaleY { get; set; } = 1.0;
    }

    public sealed class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1.0;

        public double ScaleY { get; set; } = 1.0;

        public double Rotation { get; set; }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        /// <summary>
        /// Returns an already finished action and never reads the stream, where the platform's call
        /// decodes the stream into the bitmap.
        /// </summary>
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

namespace Windows.UI.Xaml.Media.Animation
{
    public struct KeyTime
    {
        public TimeSpan TimeSpan { get; private set; }

        internal static KeyTime FromTimeSpan(TimeSpan timeSpan) => new KeyTime { TimeSpan = timeSpan };
    }

    public class Timeline : DependencyObject
    {
        internal static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.Register("TargetName", typeof(string), typeof(Storyboard), new PropertyMetadata(null));

        internal static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.Register("TargetProperty", typeof(string), typeof(Storyboard), new PropertyMetadata(null));

        internal static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(DependencyObject), typeof(Storyboard), new PropertyMetadata(null));

        public Duration Duration { get; set; }

        /// <summary>The value the animation leaves its target at, or null where it has none.</summary>
        internal virtual double? EndValue => null;
    }

    public sealed class TimelineCollection : ChildCollection<Timeline>
    {
        internal TimelineCollection(DependencyObject owner)
            : base(owner)
        {
        }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }

        internal override double? EndValue => To;
    }

    public class DoubleKeyFrame : DependencyObject
    {
        public double Value { get; set; }

        public KeyTime KeyTime { get; set; }
    }

    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame
    {
    }

    [ContentProperty(Name = "KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleAnimationUsingKeyFrames()
        {
            KeyFrames = new ChildCollection<DoubleKeyFrame>(this);
        }

        public IList<DoubleKeyFrame> KeyFrames { get; }

        internal override double? EndValue => KeyFrames.Count == 0 ? (double?)null : KeyFrames.OrderBy(k => k.KeyTime.TimeSpan).Last().Value;
    }

    /// <summary>Animations run together. Nothing is drawn: Begin leaves each target at its end value and raises
    /// Completed once the UI thread is free.</summary>
    [ContentProperty(Name = "Children")]
    public sealed class Storyboard : Timeline
    {
        private int _run;

        public Storyboard()
        {
            Children = new TimelineCollection(this);
        }

        public TimelineCollection Children { get; }

        public event EventHandler<object> Completed;

        /// <summary>The element whose .xaml names the targets (set where the storyboard was read from .xaml).</summary>
        internal FrameworkElement NameScope { get; set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.SetValue(TargetProperty, target);

        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);

        public static void SetTargetProperty(Timeline element, string path) => element.SetValue(TargetPropertyProperty, path);

        public void Begin()
        {
            var run = ++_run;
            foreach (var animation in Children) Apply(animation);
            Dispatcher.Post(() =>
            {
                if (run == _run) Completed?.Invoke(this, null);
            });
        }

        /// <summary>Stops the storyboard: a Completed not yet raised is not raised.</summary>
        public void Stop()
        {
            // Only the pending Completed is dropped here, and targets keep the end values Begin
            // gave them. The platform's Stop instead returns animated properties to the values
            // they had before the storyboard began.
            _run++;
        }

        private void Apply(Timeline animation)
        {
            var end = animation.EndValue;
            var path = (string)animation.GetValue(TargetPropertyProperty);
            if (end == null || string.IsNullOrEmpty(path)) return;
            var target = (DependencyObject)animation.GetValue(TargetProperty) ?? (DependencyObject)GetValue(TargetProperty) ?? FindTarget(
                (string)animation.GetValue(TargetNameProperty) ?? (string)GetValue(TargetNameProperty));
            // An animation whose target cannot be found is skipped here, whereas the platform
            // throws from Begin when a target name cannot be resolved.
            if (target == null) return;
            // A path is "Property" or "(Owner.Property).(Owner.Property)": each step a property of the one before.
            var steps = path.Split(new[] { ")." }, StringSplitOptions.None)
                .Select(step => step.Trim('(', ')'))
                .Select(step => step.Substring(step.LastIndexOf('.') + 1))
                .ToList();
            object current = target;
            for (var i = 0; i < steps.Count && current != null; i++)
            {
                var property = current.GetType().GetProperty(steps[i], BindingFlags.Public | BindingFlags.Instance);
                // A step that names no public instance property, an indexed step such as
                // Children[0] included, leaves the target unchanged here. The platform resolves
                // indexed steps and throws for a path it cannot resolve.
                if (property == null) return;
                if (i < steps.Count - 1)
                {
                    current = property.GetValue(current);
                    continue;
                }
                if (property.CanWrite && property.PropertyType == typeof(double)) property.SetValue(current, end.Value);
            }
        }

        private DependencyObject FindTarget(string name)
        {
            if (string.IsNullOrEmpty(name) || NameScope == null) return null;
            return NameScope.FindName(name) as DependencyObject ?? XamlTree.FindByName(NameScope, name) as DependencyObject;
        }
    }

    public class Transition : DependencyObject
    {
    }

    public sealed class NavigationThemeTransition : Transition
    {
    }

    public sealed class TransitionCollection : List<Transition>
    {
    }
}

namespace Windows.UI.Xaml.Shapes
{
    using Windows.UI.Xaml.Media;

    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1.0;
    }

    public sealed class Ellipse : Shape
    {
    }
}

namespace Windows.UI.Xaml.Documents
{
    public class TextElement : DependencyObject
    {
        public string Name { get; set; }
    }

    public class Inline : TextElement
    {
    }

    [ContentProperty(Name = "Text")]
    public sealed class Run : Inline
    {
        public string Text { get; set; }
    }
}
