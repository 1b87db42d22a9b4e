/*
 * A user control that shows a message with a button; pressing the button opens the URI in
 * SettingsUri through the system launcher. The text, button caption, background brush, margin and
 * height are dependency properties so they can be bound in XAML. The margin and height setters
 * also copy their values onto ContentGrid from the control's markup. A click does nothing when
 * SettingsUri is null or empty. Any exception from parsing or launching is traced as an error
 * instead of being passed on.
 */
using Common.Utils;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;


// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace DeviceHub.App.UserControls
{
    public sealed partial class ConsentMissingControl : UserControl
    {
        /// <summary>
        /// Each dependency property below defaults to null, except ControlMargin, which defaults to
        /// a zero Thickness, and ControlHeight, which defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(ConsentMissingControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            "ButtonText",
            typeof(string),
            typeof(ConsentMissingControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DialogBackgroundProperty = DependencyProperty.Register(
            "DialogBackground",
            typeof(Brush),
            typeof(ConsentMissingControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty SettingsUriProperty = DependencyProperty.Register(
            "SettingsUri",
            typeof(string),
            typeof(ConsentMissingControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ControlMarginProperty = DependencyProperty.Register(
            "ControlMargin",
            typeof(Thickness),
            typeof(ConsentMissingControl),
            new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty ControlHeightProperty = DependencyProperty.Register(
        "ControlHeight",
        typeof(double),
        typeof(ConsentMissingControl),
        new PropertyMetadata(0.0));

        public string SettingsUri
        {
            get
            {
                return (string)GetValue(SettingsUriProperty);
            }

            set
            {
                SetValue(SettingsUriProperty, value);
            }
        }

        public Brush DialogBackground
        {
            get
            {
                return (Brush)GetValue(DialogBackgroundProperty);
            }

            set
            {
                SetValue(DialogBackgroundProperty, value);
            }
        }

        public string ButtonText
        {
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }

            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }



        public Thickness ControlMargin
        {
            get
            {
                return (Thickness)GetValue(ControlMarginProperty);
            }

            // Only this CLR wrapper copies the value onto ContentGrid.Margin. A XAML binding or a
            // direct SetValue call on ControlMarginProperty stores the property but leaves the
            // grid's margin unchanged.
            set
            {
                SetValue(ControlMarginProperty, value);

                // #10270046: ControlMargin does not get set as defaut
                ContentGrid.Margin = value;
            }
        }

        // Height
        public double ControlHeight
        {
            get
            {
                return (double)GetValue(ControlHeightProperty);
            }

            // Values equal to or below ContentGrid.MinHeight are dropped, and neither the property
            // nor the grid changes. For example, with MinHeight 200, setting 150 or 200 keeps the
            // previous height, while setting 250 sets both the property and the grid to 250.
            set
            {
                // Height for this control cannot be smaller than preset value
                if (value > ContentGrid.MinHeight)
                {
                    SetValue(ControlHeightProperty, value);
                    ContentGrid.Height = value;
                }
            }
        }

        public ConsentMissingControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// An empty SettingsUri returns early, so that path never writes the closing trace.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Tracer.Trace(">>>");

            if (string.IsNullOrEmpty(SettingsUri))
            {
                return;
            }

            try
            {
                // Parsing first makes a malformed string throw here. The second constructor also
                // requires the URI to be absolute.
                var notUsed = new System.Uri(this.SettingsUri);
                Launcher.LaunchUriAsync(new Uri(this.SettingsUri, UriKind.Absolute));
            }

            catch (Exception ex)
            {
                // Exceptions from either constructor or from starting the launch end up here. They
                // are traced, and the method still reaches the closing trace.
                Tracer.Trace("Invalid Uri or something 'went wrong'", TRACE_ZONE.ERROR);
                Tracer.Trace(ex.Message);
            }

            Tracer.Trace("<<<");
        }
    }
}
