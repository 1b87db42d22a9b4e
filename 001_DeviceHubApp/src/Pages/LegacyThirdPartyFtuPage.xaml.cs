/*
 * Runs a first-time setup page for an accessory passed in as a Device navigation parameter. On
 * arrival it logs telemetry, binds the page to the device, fills the page's text templates with
 * the device name, seeds the name box and marks setup as started for the device's Bluetooth
 * address. Key-ups other than Enter copy the name box into DisplayName. On leaving, the page
 * removes itself from the back stack and, for accessory ids outside a fixed list, sets the connect
 * action to "-" both over RPC and in per-device settings.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;
using Windows.UI.Xaml.Input;
using Windows.System;
using Common.Converters;

namespace DeviceHub.App.Pages
{
    public sealed partial class LegacyThirdPartyFtuPage : Page
    {
        private NavigationHelper navigationHelper;
        /// <summary>
        /// Set in OnNavigatedTo and read by the name edit handler and
        /// SetDefaultActionWhenConnected; it stays null when navigation carried no Device.
        /// </summary>
        private Device _device;

        public LegacyThirdPartyFtuPage()
        {
            Loaded += LegacyThirdPartyFtuPage_Loaded;

            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        /// <summary>
        /// Scales the top margins of the subtitle, image and name panel, and the image height, by
        /// the vertical ratio from ScaleConverter with "scaley"; left, right and bottom stay as
        /// they were. For example, a ratio of 1.5 turns a top margin of 20 into 30. Each line reads
        /// the current value, so the scaling compounds if the handler runs again.
        /// </summary>
        private void LegacyThirdPartyFtuPage_Loaded(
            object sender,
            RoutedEventArgs e)
        {
            ScaleConverter converter = new ScaleConverter();
            double ratio = (double)converter.Convert(0d, typeof(double), "scaley", null);

            this.SubtitleText.Margin = new Thickness(
                left: this.SubtitleText.Margin.Left,
                top: ratio * this.SubtitleText.Margin.Top,
                right: this.SubtitleText.Margin.Right,
                bottom: this.SubtitleText.Margin.Bottom);

            this.AccessoryImage.Margin = new Thickness(
                left: this.AccessoryImage.Margin.Left,
                top: ratio * this.AccessoryImage.Margin.Top,
                right: this.AccessoryImage.Margin.Right,
                bottom: this.AccessoryImage.Margin.Bottom);

            this.AccessoryImage.Height = ratio * this.AccessoryImage.Height;

            this.AccessoryNamePanel.Margin = new Thickness(
                left: this.AccessoryNamePanel.Margin.Left,
                top: ratio * this.AccessoryNamePanel.Margin.Top,
                right: this.AccessoryNamePanel.Margin.Right,
                bottom: this.AccessoryNamePanel.Margin.Bottom);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedTo, new { PageName = this.GetType().Name });

            this.navigationHelper.OnNavigatedTo(e);
            // A parameter that isn't a Device gives null, which is only traced before returning,
            // so SetFtuStarted is skipped.
            this._device = e.Parameter as Device;

            if (this._device != null)
            {
                // The subtitle and prompt texts already on the page act as format strings whose
                // {0} receives Name, while the name box starts from DisplayName instead.
                this.DataContext = this._device;
                
                // Update Header text with device name
                this.SubtitleText.Text = string.Format(this.SubtitleText.Text, this._device.Name);

                // Update NameYourText with device name
                this.NameYourText.Text = string.Format(this.NameYourText.Text, this._device.Name);
                   
                // Set "name seed" to device name
                this.NameTextBox.Text = this._device.DisplayName;
            }
            else
            {
                Tracer.Trace("Device is null.");
                return;
            }

            FirstTimeUse.SetFtuStarted(this._device.BluetoothAddress);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
            // If the RPC reports an error, the exception raised in SetDefaultActionWhenConnected
            // leaves this override after the back-stack removal has already happened.
            Helper.RemovePageFromBackStack(this);
            this.SetDefaultActionWhenConnected();
        }

        /// <summary>
        /// Set default action to "-" when we connect.
        /// </summary>
        private void SetDefaultActionWhenConnected()
        {
            //SmartCovers don't handle the the RPC, unless they are X7
            if (this._device != null &&
                this._device.AccessoryId != AccessoryId.None &&
                this._device.AccessoryId != AccessoryId.KH06 &&
                this._device.AccessoryId != AccessoryId.H5X &&
                this._device.AccessoryId != AccessoryId.H5XP &&
                this._device.AccessoryId != AccessoryId.KH06P &&
                this._device.AccessoryId != AccessoryId.H6
                )
            {
#pragma warning disable 612,618
                //Call RPC to set Connect App ID to "-" (none)
                int result = DeviceHubWP.App.RpcInterface.SetConnectAction(this._device.BluetoothAddress.ToStringFromBtAddress(), "-");

                // A nonzero result is traced and thrown, so the settings below are written only
                // when the RPC returns 0.
                if (result != 0)
                {
                    string msg = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RPC returned error {0} when setting default action.", result);

                    Tracer.Trace(msg);

                    throw new Exception(msg);
                }

                // Stores the same "-" with an empty application name, so the per-device settings
                // match what the RPC set.
                AccessorySettings accessorySettings = SettingsFactory.ForDevice(this._device.BluetoothAddress);
                accessorySettings.LaunchOnConnectApplicationId = "-";
                accessorySettings.LaunchOnConnectApplicationName = String.Empty;
#pragma warning restore 612,618
            }
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            // Leaving this page runs OnNavigatedFrom, which removes it from the back stack and
            // applies the default connect action.
            this.Frame.Navigate(typeof(MainPage));
        }

        private void OnNameEditKeyUp(object sender, KeyRoutedEventArgs e)
        {
            // Enter is marked handled and only drops focus; it does not copy the text, so the
            // saved name is the one from the last non-Enter key-up.
            if (e.Key == VirtualKey.Enter)
            {
                e.Handled = true;
                this.LoseFocus(sender);
                return;
            }

            // Update _device
            this._device.DisplayName = NameTextBox.Text;
        }

        /// <summary>
        /// Removes focus by briefly disabling the control, since a disabled control cannot keep
        /// focus; IsTabStop is off during the toggle and is then restored to its saved value.
        /// </summary>
        private void LoseFocus(object sender)
        {
            Control control = sender as Control;
            bool originalTabStop = control.IsTabStop;
            control.IsTabStop = false;
            control.IsEnabled = false;
            control.IsEnabled = true;
            control.IsTabStop = originalTabStop;
        }
    }
}
