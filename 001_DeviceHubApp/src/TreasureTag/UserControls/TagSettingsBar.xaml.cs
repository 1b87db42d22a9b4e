using System;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The tag's settings on the Configure pivot: quiet zones on or off, the way to the quiet zone
    /// list (ManageQuietZone) and the reminder icon.
    /// </summary>
    public sealed partial class TagSettingsBar : UserControl
    {
        public static readonly DependencyProperty TreasureTagDeviceProperty =
            DependencyProperty.Register("TreasureTagDevice", typeof(TreasureTagDevice), typeof(TagSettingsBar),
                new PropertyMetadata(null, TreasureTagDeviceChanged));

        /// <summary>
        /// Raised when the quiet zone list is asked for.
        /// </summary>
        public event EventHandler ManageQuietZone;

        public TagSettingsBar()
        {
            InitializeComponent();

            ManageQuietZoneText.Text = LocalizationManager.GetString("NLDeviceHubQuietZoneTitleCapsText");
        }

        public TreasureTagDevice TreasureTagDevice
        {
            get { return (TreasureTagDevice)GetValue(TreasureTagDeviceProperty); }
            set { SetValue(TreasureTagDeviceProperty, value); }
        }

        private static void TreasureTagDeviceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (TagSettingsBar)d;
            var device = e.NewValue as TreasureTagDevice;
            if (device == null) return;

            bar.QuietZoneToggle.IsOn = SettingsFactory.ForDevice(device.BluetoothAddress).IsQuietZoneEnabled;
            bar.ReminderSelection.TagDevice = device;
        }

        /// <summary>
        /// Saves the quiet zone switch and rewrites the tags' alert levels for the connected Wi-Fi.
        /// </summary>
        private void OnQuietZoneToggled(object sender, RoutedEventArgs e)
        {
            if (TreasureTagDevice == null) return;

            var settings = SettingsFactory.ForDevice(TreasureTagDevice.BluetoothAddress);
            // Setting the switch from the stored value raises Toggled too; nothing changes then.
            if (settings.IsQuietZoneEnabled == QuietZoneToggle.IsOn) return;

            settings.IsQuietZoneEnabled = QuietZoneToggle.IsOn;
            WifiHelper.CheckWifiQuietZoneStatus(TreasureTagDevice);
        }

        private void OnManageQuietZoneTapped(object sender, TappedRoutedEventArgs e)
        {
            var handler = ManageQuietZone;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
