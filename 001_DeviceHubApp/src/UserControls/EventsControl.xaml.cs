/*
 * A per-accessory settings panel with two combo boxes: one chooses the action taken when the
 * device connects, the other chooses whether a toast is shown on low battery. SetBluetoothDevice
 * must run first. It hides items that don't apply to the accessory type, applies an app choice
 * returned from SelectApplicationPage, and selects the initial items from the stored
 * AccessorySettings. Only after that does it let the SelectionChanged handlers act. Those handlers
 * then save each choice to AccessorySettings, write telemetry and, for most accessories, pass the
 * connect action to RpcInterface keyed by _address.
 */
using Common;
using Common.Models;
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using DeviceHub.App.Pages;

// The User Control item template is documented at http://go.microsoft.com/fwlink/?LinkId=234236

namespace DeviceHub.App.UserControls
{
    public sealed partial class EventsControl : UserControl
    {
        /// <summary>
        /// Every handler reads settings through this device's BluetoothAddress, so none of them may
        /// run before SetBluetoothDevice.
        /// </summary>
        private Device _device;
        /// <summary>
        /// Stays false while SetBluetoothDevice sets the initial SelectedIndex values. The
        /// SelectionChanged events those assignments raise therefore write no settings and make no
        /// RPC calls.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// The key passed to SetConnectAction: the formatted Bluetooth address, or a fixed name for
        /// the two wired headset types.
        /// </summary>
        private string _address = null;
        /// <summary>
        /// Cleared for BD5800 and BladeV1, whose connect choice is then stored only in
        /// AccessorySettings.
        /// </summary>
        private bool _useRpc = true;

        public EventsControl()
        {
            this.InitializeComponent();
        }

        public void SetBluetoothDevice(Device device)
        {
            Tracer.Trace(">>>");
            _device = device;
            _address = _device.BluetoothAddress.ToStringFromBtAddress();

            AccessorySettings accessorySettings = SettingsFactory.ForDevice(_device.BluetoothAddress);

            // These five types lose the battery-low combo and the ShowNotiticationOnConnect item.
            // DU1903 loses only the battery-low combo.
            if (device.AccessoryId == AccessoryId.Unknown ||
                   device.AccessoryId == AccessoryId.Headset2017 ||
                   device.AccessoryId == AccessoryId.Headset ||
                   device.AccessoryId == AccessoryId.BD5800 ||
                   device.AccessoryId == AccessoryId.BladeV1)
            {
                this.BatteryLowEventTrigger.Visibility = Visibility.Collapsed;
                this.ShowNotiticationOnConnect.Visibility = Visibility.Collapsed;
            }
            else if (device.AccessoryId == AccessoryId.DU1903)
            {
                this.BatteryLowEventTrigger.Visibility = Visibility.Collapsed;
            }

            // An empty stored app id defaults to DEVICEHUB_APP, so PrepareConnectComboBox selects
            // index 3 rather than 0 for these types, whose do-nothing item is hidden.
            if (device.AccessoryId == AccessoryId.BD5800 ||
                device.AccessoryId == AccessoryId.BladeV1)
            {
                this.BatteryLowEventTrigger.Visibility = Visibility.Collapsed;
                this.DoNothingItemOnConnect.Visibility = Visibility.Collapsed;

                this.ConnectEventTriggerHeader.Visibility = Visibility.Visible;
                this.ConnectEventTriggerComboBoxHeader.Text = LocalizationManager.GetString("NLNokiaDeviceHubChooseAppText");

                this._useRpc = false;

                if (String.IsNullOrEmpty(accessorySettings.LaunchOnConnectApplicationId))
                {
                    accessorySettings.LaunchOnConnectApplicationId = "DEVICEHUB_APP";
                }
            }

            // 6030489: Unable to associate a third party app with Headsets
            if (device.AccessoryId == AccessoryId.Headset)
            {
                // This overwrites the address computed above, so RPC calls for these headsets use
                // a shared name instead of a per-device address.
                this._address = @"wiredheadsetwithmic";
            }
            else if (device.AccessoryId == AccessoryId.Headset2017)
            {
                this._address = @"wiredheadset";
            }

            Tracer.Trace("Enabling events and actions for this audio accessory.");
            // A pending result is used only when its "control" entry names this type and "command"
            // holds an ApplicationListItem. A matching entry is cleared so it applies once. It is
            // handled before the combo boxes are prepared, so the app name it saves decides the
            // selection.
            if (Helper.PageReturnValue != null)
            {
                Dictionary<string, Object> dictionary = Helper.PageReturnValue as Dictionary<string, Object>;

                if (dictionary != null && dictionary.ContainsKey("control") &&
                    dictionary["control"].ToString() == this.GetType().Name)
                {
                    if (dictionary.ContainsKey("command"))
                    {
                        var value = dictionary["command"] as ApplicationListItem;

                        if (value != null)
                        {
                            ApplicationSelectedForConnectTrigger(value);
                        }
                    }

                    Helper.PageReturnValue = null;
                }
            }

            PrepareConnectComboBox(this.ConnectEventTrigger, accessorySettings.LaunchOnConnectApplicationId, accessorySettings.LaunchOnConnectApplicationName);
            PrepareBatteryLowComboBox(this.BatteryLowEventTrigger, accessorySettings.ShowToastOnBatteryLow);

            this._initialized = true;
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Maps stored settings to an index. An empty id gives 0. Any stored name gives 2, with
        /// that name filled into the item's label. Otherwise the id's length decides:
        /// "DEVICEHUB_APP" gives 3 and "-" gives 4, matching what
        /// ConnectEventTrigger_SelectionChanged stores for those indexes.
        /// </summary>
        private void PrepareConnectComboBox(ComboBox comboBox, string id, string name)
        {
            Tracer.Trace(">>>");
            if (String.IsNullOrEmpty(id))
            {
                comboBox.SelectedIndex = 0;
            }
            else if (!String.IsNullOrEmpty(name))
            {
                this.OpenNamedAppItemOnConnect.Content = String.Format(LocalizationManager.GetString("NLNokiaDeviceHubTriggersActionsOpenOptionText"), name);
                this.OpenNamedAppItemOnConnect.Visibility = Visibility.Visible;
                comboBox.SelectedIndex = 2;
            }
            else if (id.Length > 1)
            {
                comboBox.SelectedIndex = 3;
            }
            else
            {
                comboBox.SelectedIndex = 4;
            }
            Tracer.Trace("<<<");
        }

        private void PrepareBatteryLowComboBox(ComboBox comboBox, bool showToastOnBatteryLow)
        {
            Tracer.Trace(">>>");
            if (showToastOnBatteryLow)
            {
                comboBox.SelectedIndex = 1;
            }
            else
            {
                comboBox.SelectedIndex = 0;
            }
            Tracer.Trace("<<<");
        }

        private void ConnectEventTrigger_SelectionChanged(object sender, Windows.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            if (!this._initialized)
            {
                return;
            }

            var comboBox = sender as ComboBox;

            int index = comboBox.SelectedIndex;

            // Indexes 1 and 2 are not visible.
            // Ignore events for them as they are generated by the system and DH will show
            // the user custom value by calling PrepareConnectComboBox().
            if (index == 1 || index == 2)
            {
                return;
            }

            // remove is true only for index 3, so the RPC receives DEVICEHUB_APP then. Indexes 0
            // and 4 both send "0", and the "-" for index 4 is kept only in the local settings.
            bool remove = false;
            string value = string.Empty;

            AccessorySettings accessorySettings = SettingsFactory.ForDevice(_device.BluetoothAddress);

            if (index == 3)
            {
                value = "DEVICEHUB_APP";
                remove = true;
                TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnConnectDeviceHub);
            }
            else if (index == 4)
            {
                value = "-";
                TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnConnectShowToast);
            }
            else
            {
                TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnConnectDoNothing);
            }

            // A non-zero result throws before any setting is written, so the stored choice stays
            // as it was.
            if (this._useRpc)
            {
                int rpcResult = DeviceHubWP.App.RpcInterface.SetConnectAction(this._address, remove ? value : "0");
                if (0 != rpcResult)
                {
                    var trace = string.Format(CultureInfo.InvariantCulture, "RPC returned error {0} when setting actions.", rpcResult);
                    Tracer.Trace(trace);
                    throw new Exception(trace);
                }
            }

            // Clearing the stored name means a later PrepareConnectComboBox no longer selects
            // index 2 for an app chosen earlier.
            this.OpenAppItemOnConnect.Content = LocalizationManager.GetString("NLNokiaDeviceHubTriggersActionsOpenAppOptionText");

            accessorySettings.LaunchOnConnectApplicationId = value;
            accessorySettings.LaunchOnConnectApplicationName = string.Empty;
        }

        private void BatteryLowEventTrigger_SelectionChanged(object sender, Windows.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            if (!this._initialized)
            {
                return;
            }

            var comboBox = sender as ComboBox;

            int index = comboBox.SelectedIndex;

            bool showToastOnBatteryLow = false;

            AccessorySettings accessorySettings = SettingsFactory.ForDevice(_device.BluetoothAddress);

            // Only index 1 turns the toast on; any other index stores false.
            if (index == 1)
            {
                showToastOnBatteryLow = true;
                TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnBatteryLowShowToast);
            }
            else
            {
                TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnBatteryLowDoNothing);
            }
            accessorySettings.ShowToastOnBatteryLow = showToastOnBatteryLow;
        }

        /// <summary>
        /// Tapping navigates away without changing the stored setting. SetBluetoothDevice later
        /// picks up a matching result from Helper.PageReturnValue.
        /// </summary>
        private void OpenAppItem_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            var item = sender as ComboBoxItem;

            var comboBox = item.Parent as ComboBox;

            AccessorySettings accessorySettings = SettingsFactory.ForDevice(_device.BluetoothAddress);

            string appId = accessorySettings.LaunchOnConnectApplicationId;

            // The current app is preselected only when a name is stored. DEVICEHUB_APP and "-" are
            // saved without a name, so they preselect nothing.
            if (String.IsNullOrEmpty(accessorySettings.LaunchOnConnectApplicationName))
            {
                appId = String.Empty;
            }

            // The list isn't built here. The lambda captures appId and runs LoadList whenever it
            // is invoked, and "control" tags the request so SetBluetoothDevice can match the
            // result.
            Func<List<ApplicationListItem>> command = () => { return this.LoadList(appId); };
            var parameters = new Dictionary<string, Object>();

            parameters.Add("command", command);
            parameters.Add("control", this.GetType().Name);

            Helper.NavigateTo(typeof(SelectApplicationPage), parameters);
        }

        private List<ApplicationListItem> LoadList(string id)
        {
            List<ApplicationListItem> items = PackageManager.GetApplicationListItems(false);
            this.ProcessSelection(items, id);
            return items;
        }

        /// <summary>
        /// Marks at most one item: the first whose Id equals id, ignoring case. An empty id or no
        /// match marks nothing.
        /// </summary>
        private void ProcessSelection(List<ApplicationListItem> applicationItems, string id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                ApplicationListItem elem = applicationItems.FirstOrDefault(a => a.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
                if (elem != null)
                {
                    elem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Unlike the combo-box handler, an RPC error or exception here is only traced. The id and
        /// name are saved either way, and the name later makes PrepareConnectComboBox select index
        /// 2.
        /// </summary>
        private void ApplicationSelectedForConnectTrigger(ApplicationListItem applicationListItem)
        {
            if (this._useRpc)
            {
                try
                {
                    int rpcResult = DeviceHubWP.App.RpcInterface.SetConnectAction(this._address, applicationListItem.Id);

                    if (0 != rpcResult)
                    {
                        string trace = string.Format(CultureInfo.InvariantCulture, "RPC returned error {0} when setting action for connect event.", rpcResult);
                        Tracer.Trace(trace);
                    }
                }

                catch (Exception ex)
                {
                    Tracer.Trace("Failed to set connect action via RPC. Exception: " + ex.ToString());
                }
            }

            AccessorySettings accessorySettings = SettingsFactory.ForDevice(_device.BluetoothAddress);
            accessorySettings.LaunchOnConnectApplicationId = applicationListItem.Id;
            accessorySettings.LaunchOnConnectApplicationName = applicationListItem.Name;
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.AutoLaunchOnConnectThirdPartyApp, new { name = applicationListItem.Name });
        }
    }
}
