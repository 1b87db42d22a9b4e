/*
 * Routes every way the app can be activated (protocol URIs, voice commands, toast clicks,
 * secondary tiles and plain launch arguments) to a page in the current window's Frame.
 * ProcessAppActivationArguments sorts activations by kind. Each handler resolves a paired device
 * from App.PairedDeviceContainer and then calls NavigateToDeviceSpecificPage, NavigateToFtuPage or
 * a fixed page. Instance state on App.NavigationController (_state, plus the static
 * WaitingForPairingToComplete address) links separate events: a connect or discover event during
 * in-app pairing navigates back, and FTU completion decides between the device page and the main
 * page. Most navigation reads Window.Current.Content as a Frame, and when it isn't one it traces
 * and returns without navigating.
 */
using DeviceHub.App.Pages;
using DeviceHub.App.TreasureTag.Pages;
using DeviceHub.App.WirelessCharger.Pages;
using DeviceHub.ServiceWrapper;
using DeviceHub.Tasks.Tiles;
using DeviceHubWP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Media.SpeechRecognition;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using global::Common;
using global::Common.Models;
using global::Common.TreasureTag;
using global::Common.Utils;
using global::Common.WirelessCharger;

namespace DeviceHub.App.Utils
{
    using App = DeviceHubWP.App;

    /// <summary>
    /// Mixes static navigation helpers with per-instance state. Static code reaches that state
    /// through App.NavigationController, so that instance is the one whose _state
    /// NavigateToDeviceSpecificPage, WaitForDevicePairing and OnFtuCompleted read and write.
    /// </summary>
    public class NavigationController
    {
        /// <summary>
        /// Bluetooth address that in-app pairing is waiting for. It is static and shared, and is
        /// only acted on while _state is WaitingForPairingToComplete, because
        /// IsInAppPairingInProcess checks both values.
        /// </summary>
        public static ulong WaitingForPairingToComplete { get; set; }

        /// <summary>
        /// Set to WaitingForFtuToComplete when a device page is replaced by its first-time flow, to
        /// WaitingForPairingToComplete or Idle by WaitForDevicePairing, and back to Idle by
        /// OnFtuCompleted.
        /// </summary>
        NavigationState _state;

        /// <summary>
        /// Holds the last value passed to OnWindowVisibilityChanged.
        /// </summary>
        static bool _isWindowVisible = false;

        // handles every possible way to launch app
        public static void ProcessAppActivationArguments(IActivatedEventArgs e)
        {
            Tracer.Trace("Activation kind: " + Enum.GetName(typeof(ActivationKind), e.Kind), TRACE_ZONE.GENERAL_INFO);

            // Null for protocol and voice activations, so the launch-specific branches below only
            // run for ordinary launches.
            var launchArgs = e as LaunchActivatedEventArgs;

            if (launchArgs != null)
            {
                Tracer.Trace("Activation argumens: " + launchArgs.Arguments + " , TileID: " + launchArgs.TileId, TRACE_ZONE.GENERAL_INFO);
            }

            // Branch order matters. Protocol and voice come first. For launches, the toast test
            // runs before the tile tests, so a secondary-tile launch whose arguments contain
            // "toast" goes to HandleToastLaunch. A primary-tile launch ("App") with empty
            // arguments matches no branch and navigates nowhere here.
            if (e.Kind == ActivationKind.Protocol)
            {
                HandleProtocolLaunch(e);
            }
            else if (e.Kind == ActivationKind.VoiceCommand)
            {
                HandleVoiceCommandLaunch(e);
            }
            else if (launchArgs != null)
            {
                // This is a substring match, so any argument text containing "toast" is sent on;
                // HandleToastLaunch then requires a parsed "type" of exactly "toast".
                if ((launchArgs).Arguments.Contains("toast"))
                {
                    HandleToastLaunch(launchArgs);
                }
                else if (!string.IsNullOrWhiteSpace(launchArgs.TileId) && launchArgs.TileId != "App")
                {
                    // Any tile ID other than "App" is a secondary tile, and its raw arguments are
                    // expected to identify the device.
                    HandleSecondaryTileLaunch(launchArgs.TileId, launchArgs.Arguments);
                }
                else if (!string.IsNullOrWhiteSpace(launchArgs.Arguments) && launchArgs.TileId == "App")
                {
                    // Only the main tile with non-empty arguments reaches here. The text is
                    // '|'-separated, for example "updateaction|x|SN1".
                    HandleLaunchUsingParameters(launchArgs.Arguments);
                }
            }
        }

        private static void HandleVoiceCommandLaunch(IActivatedEventArgs e)
        {
            // Only VoiceCommandActivatedEventArgs carry a speech result; any other kind returns
            // silently.
            var eventArgs = e as VoiceCommandActivatedEventArgs;

            if (eventArgs == null)
            {
                return;
            }

            SpeechRecognitionResult result = eventArgs.Result;

            if (result.RulePath.Count <= 0)
            {
                return;
            }

            // The first rule path entry is passed as commandName, while the pivot stays "Use". A
            // TreasureTag page or a third-party page receives it as the "command" parameter.
            var rulePath = result.RulePath[0];
            IReadOnlyList<string> properties;
            // The "device" semantic property holds the spoken device name. Without it, nothing is
            // navigated.
            if (!result.SemanticInterpretation.Properties.TryGetValue("device", out properties))
            {
                return;
            }

            string deviceName = properties.First();
            // The first value must equal a paired device's DisplayName exactly; if none matches,
            // the command is dropped.
            var device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.DisplayName == deviceName);
            if (device != null)
            {
                NavigateToDeviceSpecificPage(App.RpcInterface, device, "Use", rulePath);
            }
        }

        public static void HandleProtocolLaunch(IActivatedEventArgs arguments)
        {
            // The frame is checked before the arguments, so a missing frame returns early even
            // when the arguments are valid.
            var frame = Window.Current.Content as Frame;

            if (frame == null)
            {
                Tracer.Trace("Null frame.");
                return;
            }

            if (arguments == null)
            {
                Tracer.Trace("Null arguments.");
                return;
            }

            if (arguments is ProtocolActivatedEventArgs)
            {
                var protocolActivator = arguments as ProtocolActivatedEventArgs;

                if (protocolActivator.Uri == null)
                {
                    return;
                }

                if (protocolActivator.Uri.Scheme == "dh-firmware-update")
                {
                    // The query is split into key/value pairs, and any part without exactly one
                    // '=' is dropped. For example, "?address=ABC&x" yields {address: ABC}. A key
                    // repeated in the query makes Dictionary.Add throw.
                    var query = protocolActivator.Uri.Query.TrimStart('?').Split('&');
                    var parameters = new Dictionary<string, string>();
                    foreach (var queryPart in query)
                    {
                        var parameter = queryPart.Split('=');
                        if (parameter.Length == 2)
                        {
                            parameters.Add(parameter[0], parameter[1]);
                        }
                    }
                    // Stays empty when the URI has no "address" key, and TryNavigateToUpdatePage
                    // then receives an empty serial number.
                    var serialNumber = "";
                    if (parameters.ContainsKey("address"))
                    {
                        serialNumber = parameters["address"];
                    }

                    // The firmware state is reset to Idle before navigating. The "updateaction"
                    // launch path does the same, while "updateactionfinished" sets
                    // WaitingForDisconnect instead.
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;

                    Tracer.Trace("USB dock update required: navigate to update page!");
                    UsbDockFirmwareUpdate.TryNavigateToUpdatePage("updaterequired", serialNumber);
                }
                else if (protocolActivator.Uri.Scheme == Helper.TestLaunchRestartPageProtocolName)
                {
                    frame.Navigate(typeof(RestartPage));
                }
                else if (protocolActivator.Uri.Scheme.StartsWith("nokia-accessories"))
                {
                    HandleNfcTapLaunch(protocolActivator.Uri);
                }
                else if (protocolActivator.Uri.Scheme.StartsWith("devicehub-mirror"))
                {
                    HandleScreenSharingLaunch();
                }
            }
            else if (arguments is LaunchActivatedEventArgs)
            {
                var launchActivator = arguments as LaunchActivatedEventArgs;
                if (launchActivator.Arguments.Contains(Helper.TestLaunchRestartPageProtocolName))
                {
                    frame.Navigate(typeof(RestartPage));
                }
            }
            else
            {
                Tracer.Trace("Unidentified arguments.");
            }
        }

        private static void HandleScreenSharingLaunch()
        {
            string desiredApplicationId = "{96CFA04C-1675-4395-9708-0AC4A559BF90}"; // windows 8.1 application ID

            // Picks the application ID by OS version. The RPC connection is opened before
            // LaunchApp, and the return value of LaunchApp is not inspected here, unlike in
            // HandleNfcTapLaunch.
            DeviceHubConfig config = new DeviceHubConfig();
            if (config.IsWin10())
            {
                desiredApplicationId = "{AF7D2801-56C0-4EB1-824B-DD91CDF7ECE5}"; // windows 10 application ID
            }

            App.OpenRpcConnection();
            App.RpcInterface.LaunchApp(desiredApplicationId);
        }

        public static void HandleNfcTapLaunch(Uri uri)
        {
            // A URI that yields no device ends the method without any navigation.
            NfcDevice device = NfcDevice.CreateFromUri(uri);

            if (device != null)
            {
                // Matches by Bluetooth address. The `as NfcDevice` cast gives null for a paired
                // device of another type, which then takes the device-file creation path below.
                NfcDevice pairedDevice = App.PairedDeviceContainer.PairedDevices
                    .FirstOrDefault(d => d.BluetoothAddress == device.BluetoothAddress) as NfcDevice;

                if (pairedDevice == null)
                {
                    // An unpaired tapped device is adopted only when its device file is created
                    // successfully; on failure, nothing further happens.
                    var operationResult = device.CreateDeviceFile();
                    if (operationResult.Success)
                    {
                        pairedDevice = device;
                    }
                }

                if (pairedDevice != null)
                {
                    // Location updates start whether the device was already paired or newly
                    // created.
                    pairedDevice.StartLocationUpdate();

                    var deviceSettings = SettingsFactory.ForDevice(pairedDevice.BluetoothAddress);
                    // An app counts as configured when its name is non-empty, but it is launched
                    // by its ID. Only when no such app is set does the tap open the device page.
                    if (!string.IsNullOrEmpty(deviceSettings.LaunchOnConnectApplicationName))
                    {
                        App.OpenRpcConnection();
                        var returnValue = App.RpcInterface.LaunchApp(deviceSettings.LaunchOnConnectApplicationId);

                        // A nonzero RPC result is traced and the method ends; no page is shown as
                        // a fallback.
                        if (returnValue != 0)
                        {
                            var message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "RPC returned error {0} when starting application.", returnValue);
                            Tracer.Trace(message);
                            return;
                        }
                    }
                    else
                    {
                        NavigateToDeviceSpecificPage(App.RpcInterface, pairedDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the page for one device. A pending first-time flow takes priority over the
        /// normal page. Otherwise the accessory ID picks the page, and a dictionary parameter
        /// carries "device", plus "pivot" for chargers and "command" for TreasureTag and
        /// third-party pages. The casts use `as`, so a device whose runtime type doesn't match its
        /// AccessoryId is stored as null.
        /// </summary>
        public static void NavigateToDeviceSpecificPage(RPCInterface rpc, Device device, string pivotName = "Use", string commandName = null)
        {
            Tracer.Trace(">>>");

            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                Tracer.Trace("Frame is null.");
                return;
            }

            if (device != null)
            {
                // Built before the first-time check, but only used on the normal navigation path.
                var parameter = new Dictionary<string, object>();

                if (FirstTimeUse.IsFirstTimeUseFlowSupported(device) && FirstTimeUse.IsFirstTime(device.BluetoothAddress))
                {
                    // Recording this state is what makes OnFtuCompleted open this device's page
                    // afterwards instead of the main page.
                    App.NavigationController._state = NavigationState.WaitingForFtuToComplete;
                    NavigateToFtuPage(device);
                    Tracer.Trace(string.Format("<<< Showing FTU for device: {0}", device.BluetoothAddress));
                }
                else
                {
                    Tracer.Trace(string.Format("Normal page navigation for {0}", device.BluetoothAddress));
                    // For example, a WirelessCharger device reached from a voice command opens
                    // ChargerPage with pivot "Use". A TreasureTagMini reached the same way opens
                    // TreasureTagPage with the rule path as its command.
                    switch (device.AccessoryId)
                    {
                        case AccessoryId.UsbDock:
                            parameter.Add("device", device as UsbDockDevice);
                            frame.Navigate(typeof(UsbDockPage), parameter);
                            break;
                        case AccessoryId.WirelessCharger:
                            parameter.Add("device", device as WirelessChargerDevice);
                            parameter.Add("pivot", pivotName);
                            frame.Navigate(typeof(ChargerPage), parameter);
                            break;
                        case AccessoryId.TreasureTagMini:
                        case AccessoryId.TreasureTag:
                        case AccessoryId.TreasureTagAlpha:
                            parameter.Add("device", device as TreasureTagDevice);
                            parameter.Add("command", commandName);
                            frame.Navigate(typeof(TreasureTagPage), parameter);
                            break;
                        // This group of IDs needs a BluetoothDevice instance. Anything else is
                        // traced and the method returns without navigating.
                        case AccessoryId.Unknown:
                        case AccessoryId.GenericHtcHeadset:
                        case AccessoryId.WhisperingStar:
                        case AccessoryId.Duduk:
                        case AccessoryId.VR_HS_BK_AND_SPK:
                        case AccessoryId.TreasureTagAboveLock:
                            Tracer.Trace("Navigate to " + device.DisplayName);

                            var btDevice = device as BluetoothDevice;
                            if (btDevice == null)
                            {
                                Tracer.Trace("Navigation failed because Device is not recognized as a BluetoothDevice instance");
                                return;
                            }

                            parameter.Add("device", btDevice);
                            frame.Navigate(typeof(LumiaAccessoryPage), parameter);
                            break;
                        // Every AccessoryId not listed above lands here and gets the device
                        // uncast, together with the command name.
                        default:
                            parameter.Add("device", device);
                            parameter.Add("command", commandName);
                            frame.Navigate(typeof(ThirdPartyAccessoryPage), parameter);
                            break;
                    }
                }
            }
            else
            {
                Tracer.Trace("Paired device is null.");
            }
        }

        /// <summary>
        /// Unlike the device pages, FTU pages receive the Device itself as the navigation
        /// parameter. The device must be non-null, because AccessoryId is read without a check.
        /// </summary>
        internal static void NavigateToFtuPage(Device device)
        {
            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                Tracer.Trace("Frame is null.");
                return;
            }

            switch (device.AccessoryId)
            {
                case AccessoryId.TreasureTag:
                case AccessoryId.TreasureTagMini:
                case AccessoryId.TreasureTagAlpha:
                    frame.Navigate(typeof(TreasureTagFtuPage), device);
                    break;

                case AccessoryId.WirelessCharger:
                    frame.Navigate(typeof(DeviceHub.App.WirelessCharger.Pages.FtuPage), device);
                    break;

                case AccessoryId.VR_HS_SERVICES_BASIC:
                case AccessoryId.VR_HS_SERVICES_TILE_MANAGEMENT:
                case AccessoryId.VR_HS_SERVICES_INPUT_DEVICE:
                case AccessoryId.VR_HS_SERVICES_CONTROL:
                case AccessoryId.VR_HS_SERVICES_PHONE_CONTROL:
                case AccessoryId.Unknown:
                case AccessoryId.GenericHtcHeadset:
                case AccessoryId.VR_HS_SERVICES_PING:
                case AccessoryId.WhisperingStar:
                case AccessoryId.Duduk:
                case AccessoryId.VR_HS_BK_AND_SPK:
                case AccessoryId.TreasureTagAboveLock:
                    frame.Navigate(typeof(LegacyThirdPartyFtuPage), device);
                    break;

                // These two IDs navigate nowhere. A caller that has already set _state to
                // WaitingForFtuToComplete keeps that state.
                case AccessoryId.VR_HS_SERVICES_NOTIFICATION:
                case AccessoryId.VR_HS_SERVICES_MUSIC_CONTROL:
                    break;

                default:
                    frame.Navigate(typeof(DeviceHub.App.Pages.FtuPage), device);
                    break;
            }
        }

        /// <summary>
        /// Resolves a secondary-tile launch to a paired device. The first match compares the
        /// parameters against BluetoothAddress.ToString(), so address 123456 matches parameters
        /// "123456". Only when that fails is the legacy tile format tried.
        /// </summary>
        internal static void HandleSecondaryTileLaunch(string tileId, string parameters)
        {
            Tracer.Trace("Secondary tile ID: " + tileId + " , parameters: " + parameters);

            Device device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(x =>
                x.BluetoothAddress.ToString() == parameters);

            // If device not found with parsed bt address, it may be a tile from a legacy version of the app
            // Try to parse new tile id and navigate to app if it matches a tile id of a legacy application tile
            if (device == null)
            {
                Tracer.Trace("Accessory not found from paired devices with tile ID, checking if tile ID is from a legacy application.");

                // A result of 0 skips the lookup below, and the launch falls through to the main
                // page.
                ulong bluetoothAddress = TileUtils.ParseBluetoothAddressFromLegacySecondaryTileLaunch(parameters);

                Tracer.Trace("Parsed Bluetooth address from tile id (0 signifies failed parsing or not found): " + bluetoothAddress);
                if (bluetoothAddress != 0)
                {
                    device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(x => x.BluetoothAddress == bluetoothAddress);
                    if (device == null)
                    {
                        Tracer.Trace("Paired not found with Bluetooth address parsed from legacy tile ID: " + bluetoothAddress);

                        // Remove legacy tile if not found from paired devices
                        Tracer.Trace("Removing obsolete secondary tile.");
                        // The tile is removed, and the launch still ends on the main page because
                        // device stays null.
                        TileManager.RemoveDeviceTile(bluetoothAddress);
                    }
                    else
                    {
                        Tracer.Trace("Paired device found with Bluetooth address parsed from legacy tile ID.");
                        Tracer.Trace("Updating secondary tile.");
                        // The existing tile, identified by the launching tileId, is refreshed with
                        // the device's current accessory ID and connection state.
                        TileManager.CreateOrUpdateDeviceTile(bluetoothAddress, (int)device.AccessoryId, device.IsConnected, null, CreateTileOptions.SuppressCreation, tileId);
                    }
                }
            }

            if (device != null)
            {
                // Bluetooth is switched on only for accessory IDs that AccessoryInfo classes as
                // Bluetooth, and before navigating, so the device page opens with the radio
                // enabled.
                if (AccessoryInfo.IsBluetoothDevice(device.AccessoryId))
                {
                    if (!Helper.IsBluetoothOn)
                    {
                        Helper.EnableBluetooth();
                    }
                }

                NavigateToDeviceSpecificPage(App.RpcInterface, device);
            }
            else
            {
                Tracer.Trace("A device corresponding a tile ID not found.");
                NavigateToMainPage();
            }
        }

        internal static void HandleToastLaunch(LaunchActivatedEventArgs args)
        {
            // Item1 is the parse success flag and Item2 is the key/value dictionary. All four
            // conditions must hold, or the toast is ignored without navigation.
            var argumentsParseResult = Helper.ParseToastArguments(args.Arguments);

            if (argumentsParseResult.Item1 && argumentsParseResult.Item2.ContainsKey("type") && argumentsParseResult.Item2["type"] == "toast" && argumentsParseResult.Item2.ContainsKey("target"))
            {
                var frame = Window.Current.Content as Frame;
                if (frame != null)
                {
                    var actionToPerform = argumentsParseResult.Item2["target"];

                    // Uses the same start-page choice as DefaultAppLaunch: the restart page if a
                    // reboot is pending, otherwise the FTU page on the first app use, otherwise
                    // the main page.
                    if (actionToPerform == "restartpage")
                    {
                        if (App.UpdateManager.NeedToReboot())
                        {
                            frame.Navigate(typeof(RestartPage));
                        }
                        else
                        {
                            if (FirstTimeUse.IsFirstTimeApplicationUse())
                            {
                                frame.Navigate(typeof(DeviceHub.App.Pages.FtuPage));
                            }
                            else
                            {
                                frame.Navigate(typeof(DeviceHub.App.Pages.MainPage));
                            }
                        }
                    }
                    else if (actionToPerform == "accessorypage" && argumentsParseResult.Item2.ContainsKey("targetparameter"))
                    {
                        // The value of "targetparameter" is handed on unchanged and parsed as
                        // '|'-separated launch arguments.
                        HandleLaunchUsingParameters((argumentsParseResult.Item2["targetparameter"]));
                    }
                    else if (actionToPerform == "map" && argumentsParseResult.Item2.ContainsKey("targetparameter"))
                    {
                        // MapPage shows a paired device: the one whose address ends "targetparameter"
                        // (the '|' format above). An address of no paired device opens no map.
                        var bluetoothAddress = Extensions.ToUlongFromBtAddress(argumentsParseResult.Item2["targetparameter"].Split('|').Last());
                        // For example, a targetparameter of "x|y|ADDR" uses only "ADDR"; a value
                        // with no '|' is used whole.
                        var device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(i => i.BluetoothAddress == bluetoothAddress);
                        if (device != null)
                        {
                            frame.Navigate(typeof(MapPage), device);
                        }
                    }
                    else if (actionToPerform == "updatepage")
                    {
                        // Resets the firmware state to Idle and passes empty reason and serial
                        // strings, so the update page gets no USB serial from a toast.
                        UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;

                        Tracer.Trace("USB dock update action: navigate to update page!");
                        UsbDockFirmwareUpdate.TryNavigateToUpdatePage(string.Empty, string.Empty);
                    }
                }
                else
                {
                    Tracer.Trace("Current frame is null, unable to navigate to page.");
                }
            }
        }

        /// <summary>
        /// Splits the arguments on '|'. One segment names a device type and maps to a fixed
        /// address. With two or more segments, "updateactionfinished" and "updateaction" go to the
        /// USB dock update page, and otherwise exactly three segments are needed, the third being
        /// the device address. Two segments that aren't update actions, or more than three, do
        /// nothing.
        /// </summary>
        internal static void HandleLaunchUsingParameters(string arguments)
        {
            Tracer.Trace(">>>");
            Tracer.Trace(arguments);
            string[] splittedArguments = arguments.Split('|');

            Tracer.Trace("checking paramaters");
            if (splittedArguments.Length == 1)
            {
                var deviceType = splittedArguments[0];
                var frame = Window.Current.Content as Frame;

                if (frame != null)
                {
                    // The address is UInt64.MaxValue for "wiredheadsetwithmic" and MaxValue - 1
                    // for any other single value. That address is then looked up among the paired
                    // devices.
                    var bluetoothAddress = 0xFFFFFFFFFFFFFFFE; //UInt64.MaxValue - 1
                    if (deviceType == "wiredheadsetwithmic")
                    {
                        bluetoothAddress = UInt64.MaxValue;
                    }

                    var device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(i => i.BluetoothAddress == (ulong)bluetoothAddress);
                    if (device != null)
                    {
                        var action = string.Empty;
                        // A present, non-empty "connectaction" opens the device page. A present
                        // but empty one does nothing. When the key is absent, the first-time flow
                        // runs, but only if this address is still in its first use.
                        if (device.Properties.TryGetValue("connectaction", out action))
                        {
                            if (!string.IsNullOrEmpty(action))
                            {
                                NavigateToDeviceSpecificPage(App.RpcInterface, device);
                            }
                        }
                        else if (FirstTimeUse.IsFirstTime((ulong)bluetoothAddress))   // other cases
                        {
                            HandleFirstTimeFlow(device);
                        }
                    }
                }
                else
                {
                    Tracer.Trace("Current frame is null, unable to navigate to page.");
                }
            }
            else if (splittedArguments.Length >= 2)
            {
                var serialNumber = string.Empty;
                // Sets WaitingForDisconnect, unlike "updateaction", and returns early so the
                // address branch below is never reached. With "updateactionfinished|x|SN1", SN1 is
                // passed as the serial; with two segments the serial stays empty.
                if (splittedArguments[0] == "updateactionfinished")
                {
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.WaitingForDisconnect;
                    if (splittedArguments.Length == 3)
                    {
                        serialNumber = splittedArguments[2];
                    }
                    Tracer.Trace("USB dock update finished: navigate to update page!");
                    UsbDockFirmwareUpdate.TryNavigateToUpdatePage("updateactionfinished", serialNumber);
                    return;
                }

                if (splittedArguments[0] == "updateaction")
                {
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                    if (splittedArguments.Length == 3)
                    {
                        serialNumber = splittedArguments[2];
                    }
                    Tracer.Trace("USB dock update action: navigate to update page!");
                    UsbDockFirmwareUpdate.TryNavigateToUpdatePage("updateaction", serialNumber);
                    return;
                }

                // The third segment is taken as the device address; the second segment is not read
                // on this path.
                if (splittedArguments.Length == 3)
                {
                    var bluetoothAddress = Extensions.ToUlongFromBtAddress(splittedArguments[2]);

                    Frame frame = Window.Current.Content as Frame;
                    if (frame != null)
                    {
                        var device = App.PairedDeviceContainer.PairedDevices.FirstOrDefault(i => i.BluetoothAddress == (ulong)bluetoothAddress);
                        if (device != null)
                        {
                            var pivotName = string.Empty;
                            // The same "connectaction" rule as the single-segment path applies.
                            // Here pivotName is only used as a presence test and is not passed on
                            // to the page.
                            if (device.Properties.TryGetValue("connectaction", out pivotName))
                            {
                                if (!string.IsNullOrEmpty(pivotName))
                                {
                                    NavigateToDeviceSpecificPage(App.RpcInterface, device);
                                }
                            }
                            else if (FirstTimeUse.IsFirstTime(bluetoothAddress))
                            {
                                HandleFirstTimeFlow(device);
                            }
                        }
                    }
                    else
                    {
                        Tracer.Trace("Current frame is null, unable to navigate to page.");
                    }
                }
            }
        }

        private bool IsToast(LaunchActivatedEventArgs e)
        {
            return e != null && e.Arguments.Contains("toast");
        }

        internal static void OnWindowVisibilityChanged(bool isVisible)
        {
            _isWindowVisible = isVisible;
        }

        /// <summary>
        /// The sender is the device and e is its address, which is only traced. The event counts
        /// only when in-app pairing is waiting for exactly this address. State then returns to Idle
        /// and the back navigation runs on the UI thread.
        /// </summary>
        internal void OnDeviceConnected(object sender, ulong e)
        {
            Tracer.Trace(">>>");
            var device = sender as Device;

            if (device == null)
            {
                Tracer.Trace(string.Format("<<<New device {0} connected but device is null", e));
                return;
            }

            if (IsInAppPairingInProcess(device.BluetoothAddress))
            {
                // Passing 0 resets _state to Idle rather than waiting for address 0, so a later
                // event for the same device no longer navigates back.
                WaitForDevicePairing(0);
                Execute.OnUiThread(NavigateBack);
            }
        }

        internal void OnNewDeviceDiscovered(object sender, ulong e)
        {
            // The whole handler runs on the UI thread, because it may navigate the frame.
            Execute.OnUiThread(() =>
                {
                    Tracer.Trace(">>>");
                    var device = sender as Device;

                    if (device == null)
                    {
                        Tracer.Trace(string.Format("<<<New device {0} discovered but device is null", e));
                        return;
                    }

                    // The first-time check comes first. A new device that is in its first use
                    // shows the FTU even while pairing waits for it, and _state then stays
                    // WaitingForPairingToComplete.
                    if (FirstTimeUse.IsFirstTime(device.BluetoothAddress))
                    {
                        HandleFirstTimeFlow(device);
                        return;
                    }
                    else if (IsInAppPairingInProcess(device.BluetoothAddress))
                    {
                        WaitForDevicePairing(0);
                        Execute.OnUiThread(NavigateBack);
                    }
                });
        }

        /// <summary>
        /// Does not set _state. When the FTU finishes, OnFtuCompleted therefore goes to the main
        /// page unless the state was already WaitingForFtuToComplete.
        /// </summary>
        private static void HandleFirstTimeFlow(Device device)
        {
            if (FirstTimeUse.IsFirstTimeUseFlowSupported(device))
            {
                Tracer.Trace(string.Format("FTU for {0} is supported, and this is the first time", device.BluetoothAddress));
                NavigateToFtuPage(device);
            }
            else
            {
                Tracer.Trace(string.Format("FTU for {0} is NOT supported, marking it shown", device.BluetoothAddress));
                // Devices without an FTU flow are recorded as started instead of shown a page.
                FirstTimeUse.SetFtuStarted(device.BluetoothAddress);
            }
        }

        /// <summary>
        /// Address 0 means stop waiting and only sets Idle. The old WaitingForPairingToComplete
        /// value is left in place but ignored, because IsInAppPairingInProcess also requires the
        /// waiting state.
        /// </summary>
        public void WaitForDevicePairing(ulong bluetoothAddress)
        {
            if (bluetoothAddress == 0)
            {
                _state = NavigationState.Idle;
            }
            else
            {
                WaitingForPairingToComplete = bluetoothAddress;
                _state = NavigationState.WaitingForPairingToComplete;
            }
        }

        public void WaitForUsbFirmwareUpdateComplete(string usbSerialNumber)
        {
            Tracer.Trace("Navigation state: WaitingForUsbFirmwareUpdateComplete");
        }

        public void UsbFirmwareUpdateComplete(string usbSerialNumber)
        {
            Tracer.Trace("Navigation state: Idle");
        }

        private bool IsInAppPairingInProcess(ulong bluetoothAddress)
        {
            // Both conditions are needed: a matching address alone, left over from an earlier
            // wait, doesn't count once the state is Idle.
            return (_state == NavigationState.WaitingForPairingToComplete && WaitingForPairingToComplete == bluetoothAddress);
        }

        /// <summary>
        /// Opens the device page only if this FTU was started from NavigateToDeviceSpecificPage;
        /// any other FTU ends on the main page. The state is reset to Idle in both cases.
        /// </summary>
        internal void OnFtuCompleted(Device device)
        {
            if (_state == NavigationState.WaitingForFtuToComplete)
            {
                NavigateToDeviceSpecificPage(App.RpcInterface, device);
            }
            else
            {
                NavigateToMainPage();
            }

            _state = NavigationState.Idle;
        }

        /// <summary>
        /// Picks the start page the same way as a "restartpage" toast, and forwards the launch
        /// arguments (null when launchArgs is null) as the navigation parameter.
        /// </summary>
        internal static void DefaultAppLaunch(Frame frame, LaunchActivatedEventArgs launchArgs)
        {
            Type startPageType;
            if (App.UpdateManager.NeedToReboot())
            {
                startPageType = typeof(RestartPage);
            }
            else
            {
                startPageType = FirstTimeUse.IsFirstTimeApplicationUse() ? typeof(DeviceHub.App.Pages.FtuPage) : typeof(MainPage);
            }

            var args = launchArgs != null ? launchArgs.Arguments : null;

            // When the navigation stack isn't restored navigate to the first page,
            // configuring the new page by passing required information as a navigation
            // parameter
            if (!frame.Navigate(startPageType, args))
            {
                // A failed initial navigation throws here, rather than leaving the window without
                // a page.
                throw new Exception("Failed to create initial page");
            }
        }

        public static void NavigateToMainPage()
        {
            Tracer.Trace(">>>");
            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                Tracer.Trace("Frame is null.");
                return;
            }

            // Pushes a new MainPage onto the back stack rather than going back to an existing one.
            frame.Navigate(typeof(MainPage));
        }

        public static void NavigateBack()
        {
            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                Tracer.Trace("Frame is null.");
                return;
            }

            // With no back entry, nothing happens, so the current page stays.
            if (frame.CanGoBack)
            {
                frame.GoBack();
            }
        }

        /// <summary>
        /// Navigate to location settings from navigation controller.
        /// For windows 10 on mobile it uses URI start-up, otherwise the app's location setting page
        /// </summary>
        public static async Task NavigateToLocationSettings()
        {
            // On Windows 10 the system location settings are opened through a URI and the task
            // ends once the launch call returns. On other versions the app's own
            // LocationSettingPage is opened through Helper.NavigateTo.
            var deviceHubConfig = new DeviceHubConfig();
            if (deviceHubConfig.IsWin10())
            {
                var uri = new Uri("ms-settings:privacy-location", UriKind.Absolute);
                await Launcher.LaunchUriAsync(uri);
            }
            else
            {
                Helper.NavigateTo(typeof(LocationSettingPage), null);
            }
        }
    }
}
