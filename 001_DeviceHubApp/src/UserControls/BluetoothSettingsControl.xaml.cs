using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Common;
using Common.Models;

namespace DeviceHub.App.UserControls
{
    /// <summary>
    /// A Bluetooth headset's own settings: each switch and speed-dial key goes to the accessory
    /// through the device, which keeps the setting once the accessory has taken it; the control
    /// then shows the kept settings again, so a change the accessory did not take flips back.
    /// </summary>
    public sealed partial class BluetoothSettingsControl : UserControl
    {
        /// <summary>
        /// Set while the switches take the kept settings, so their Toggled events do not send the
        /// same values back to the accessory.
        /// </summary>
        private bool _showingSettings;

        public BluetoothSettingsControl()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// The headset whose settings are shown: set here, or the page's own data context.
        /// </summary>
        private BluetoothDevice Device
        {
            get { return this.DataContext as BluetoothDevice; }
        }

        public void SetDataContext(BluetoothDevice device)
        {
            this.DataContext = device;
            ShowSettings();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowSettings();
        }

        private void ShowSettings()
        {
            var device = Device;
            if (device == null)
            {
                return;
            }

            _showingSettings = true;
            VoicePromptToggleSwitch.IsOn = device.IsVoicePromptEnabled;
            MultiConnectToggleSwitch.IsOn = device.IsMultiConnect;
            RedialToggleSwitch.IsOn = device.IsRedial;
            VoiceUiToggleSwitch.IsOn = device.IsVoiceUiStatus;
            LongPressContactTextBox.Text = device.SpeedDialLongPressContact;
            LongPressNumberTextBox.Text = device.SpeedDialLongPressContactNumber;
            DoublePressContactTextBox.Text = device.SpeedDialDoublePressContact;
            DoublePressNumberTextBox.Text = device.SpeedDialDoublePressContactNumber;
            _showingSettings = false;
        }

        private void OnVoicePromptToggled(object sender, RoutedEventArgs e)
        {
            if (Device == null || _showingSettings) return;
            Device.IsVoicePromptEnabled = VoicePromptToggleSwitch.IsOn;
            ShowSettings();
        }

        private void OnMultiConnectToggled(object sender, RoutedEventArgs e)
        {
            if (Device == null || _showingSettings) return;
            Device.IsMultiConnect = MultiConnectToggleSwitch.IsOn;
            ShowSettings();
        }

        private void OnRedialToggled(object sender, RoutedEventArgs e)
        {
            if (Device == null || _showingSettings) return;
            Device.IsRedial = RedialToggleSwitch.IsOn;
            ShowSettings();
        }

        private void OnVoiceUiToggled(object sender, RoutedEventArgs e)
        {
            if (Device == null || _showingSettings) return;
            Device.IsVoiceUiStatus = VoiceUiToggleSwitch.IsOn;
            ShowSettings();
        }

        private void OnLongPressSetClick(object sender, RoutedEventArgs e)
        {
            if (Device == null) return;
            Device.SetSpeedDial(RPCDefinitions.KUIKKA_DEVICE_OWN_ACTION_KEY_LONG, LongPressContactTextBox.Text, LongPressNumberTextBox.Text);
            ShowSettings();
        }

        private void OnLongPressResetClick(object sender, RoutedEventArgs e)
        {
            if (Device == null) return;
            Device.ResetSpeedDial(RPCDefinitions.KUIKKA_DEVICE_OWN_ACTION_KEY_LONG);
            ShowSettings();
        }

        private void OnDoublePressSetClick(object sender, RoutedEventArgs e)
        {
            if (Device == null) return;
            Device.SetSpeedDial(RPCDefinitions.KUIKKA_DEVICE_OWN_ACTION_KEY_DOUBLE, DoublePressContactTextBox.Text, DoublePressNumberTextBox.Text);
            ShowSettings();
        }

        private void OnDoublePressResetClick(object sender, RoutedEventArgs e)
        {
            if (Device == null) return;
            Device.ResetSpeedDial(RPCDefinitions.KUIKKA_DEVICE_OWN_ACTION_KEY_DOUBLE);
            ShowSettings();
        }
    }
}
