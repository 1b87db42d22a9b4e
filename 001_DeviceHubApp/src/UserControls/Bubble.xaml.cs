/*
 * A bubble control that shows text, subtext and an accent brush through dependency properties, and
 * re-raises its connect button's click as ConnectClick. When it is marked as the find pivot, the
 * load handler creates a Geolocator and subscribes to its status changes, and the unload handler
 * unsubscribes. On each status change, the handler switches between the location-on and
 * location-off panels on the UI thread. A location button opens the location settings.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.Devices.Geolocation;

namespace DeviceHub.App.UserControls
{
    public sealed partial class Bubble : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof (string), typeof (Bubble), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty SubTextProperty = DependencyProperty.Register(
            "SubText", typeof (string), typeof (Bubble), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty AccentBrushProperty = DependencyProperty.Register(
            "AccentBrush", typeof (Brush), typeof (Bubble), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsFindPivotProperty = DependencyProperty.Register(
            "IsFindPivot", typeof (bool), typeof (Bubble), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to Visible, so the connect button shows unless a caller hides it.
        /// </summary>
        public static readonly DependencyProperty ConnectButtonVisibilityProperty = DependencyProperty.Register(
            "ConnectButtonVisibility", typeof (Visibility), typeof (Bubble), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Raised with the bubble as sender, passing on the original click arguments.
        /// </summary>
        public event RoutedEventHandler ConnectClick; 

        public Bubble()
        {
            this.InitializeComponent();
        }

        public Visibility ConnectButtonVisibility
        {
            get { return (Visibility) GetValue(ConnectButtonVisibilityProperty); }
            set { SetValue(ConnectButtonVisibilityProperty, value); }
        }

        public Brush AccentBrush
        {
            get { return (Brush) GetValue(AccentBrushProperty); }
            set { SetValue(AccentBrushProperty, value); }
        }

        public bool IsFindPivot
        {
            get { return (bool) GetValue(IsFindPivotProperty); }
            set { SetValue(IsFindPivotProperty, value); }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string SubText
        {
            get { return (string) GetValue(SubTextProperty); }
            set { SetValue(SubTextProperty, value); }
        }

        private void ConnectButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Copies the delegate first, so a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = ConnectClick;
            if (handler != null) handler(this, e);
        }

        private void Bubble_Loaded(object sender, RoutedEventArgs e)
        {
            // IsFindPivot is checked only at load time, so changing it later neither creates nor
            // drops the locator.
            if (IsFindPivot)
            {
                // The threshold is in meters. Each load of a find-pivot bubble creates a new
                // locator that replaces any earlier one.
                _locator = new Geolocator
                {
                    MovementThreshold = 10
                };
                _locator.StatusChanged -= OnLocatorStatusChanged;
                _locator.StatusChanged += OnLocatorStatusChanged;
            }
        }

        private void Bubble_Unloaded(object sender, RoutedEventArgs e)
        {
            // The locator stays null for bubbles that are not the find pivot. For the others it is
            // kept after unload, and only its handler is removed.
            if (_locator != null)
            {
                _locator.StatusChanged -= OnLocatorStatusChanged;
            }
        }

        private void OnLocatorStatusChanged(Geolocator sender, StatusChangedEventArgs args)
        {
            global::Common.Utils.Tracer.Trace($"Bubble OnLocatorStatusChanged: {args.Status}");
            // Only Ready and Disabled change the panels. Other statuses, such as Initializing or
            // NoData, leave the panels as they were.
            switch (args.Status)
            {
                case PositionStatus.Ready:
                    // Geolocator status events can arrive off the UI thread, so the element
                    // changes are marshalled through Execute.OnUiThread.
                    global::Common.Utils.Execute.OnUiThread(() =>
                    {
                        LocationOnPanel.Visibility = Visibility.Visible;
                        LocationOffPanel.Visibility = Visibility.Collapsed;
                    });
                    break;

                case PositionStatus.Disabled:
                    global::Common.Utils.Execute.OnUiThread(() =>
                    {
                        LocationOnPanel.Visibility = Visibility.Collapsed;
                        LocationOffPanel.Visibility = Visibility.Visible;
                    });
                    break;
            }
        }

        private async void LocationButton_OnClick(object sender, RoutedEventArgs e)
        {
            await DeviceHub.App.Utils.NavigationController.NavigateToLocationSettings();
        }

        /// <summary>
        /// Set only by the load handler of a find-pivot bubble, and read by the unload handler.
        /// </summary>
        private Geolocator _locator;
    }
}
