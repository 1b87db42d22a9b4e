using DeviceHub.App.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.System.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using global::Common;
using global::Common.Models;
using global::Common.Utils;

namespace DeviceHub.App.Utils
{
    using App = DeviceHubWP.App;

    /// <summary>
    /// Where the dock's firmware update stands, shared by the app and the update page.
    /// </summary>
    public enum FirmwareUpdateState
    {
        Idle,
        UpdateInProgress,
        WaitingForDisconnect,
        DisconnectInProgress,
        Complete,
        LowPower
    }

    /// <summary>
    /// The screens of the firmware update page.
    /// </summary>
    public enum UiState
    {
        Idle,
        Updating,
        Waiting,
        WaitingForReboot,
        Done,
        LowPower,
        Error
    }

    /// <summary>
    /// What the navigation controller waits for.
    /// </summary>
    public enum NavigationState
    {
        Idle,
        WaitingForPairingToComplete,
        WaitingForFtuToComplete
    }

    /// <summary>
    /// The "updatestatus" values of the service's update progress events.
    /// </summary>
    public enum UpdateStatus
    {
        Idle,
        Ongoing,
        Waiting,
        Completed,
        Failed
    }

    public class UpdateStatusEventArgs : EventArgs
    {
        public UpdateStatusEventArgs(UpdateStatus updateStatus, int updateProgress)
        {
            UpdateStatus = updateStatus;
            UpdateProgress = updateProgress;
        }

        public UpdateStatus UpdateStatus { get; private set; }

        public int UpdateProgress { get; private set; }
    }

    /// <summary>
    /// The dock's firmware update as the service reports it: the shared update state, the
    /// service's events for it, the way to the update page and the screen lock held while the
    /// update runs.
    /// </summary>
    public static class UsbDockFirmwareUpdate
    {
        /// <summary>
        /// Below this phone battery level an update is not started (the page's LowPower screen).
        /// </summary>
        private const int LowBatteryLevel = 20;

        private static FirmwareUpdateState _firmwareUpdateState = FirmwareUpdateState.Idle;
        private static DisplayRequest _displayRequest;

        public static event EventHandler<FirmwareUpdateState> StateChanged;

        public static event EventHandler<UpdateStatusEventArgs> UpdateStatusChanged;

        /// <summary>
        /// The serial number of the dock whose update page was opened; its events are the ones
        /// followed. Empty follows any dock.
        /// </summary>
        public static string UsbSerialNumber { get; set; }

        /// <summary>
        /// A change raises StateChanged.
        /// </summary>
        public static FirmwareUpdateState FirmwareUpdateState
        {
            get
            {
                return _firmwareUpdateState;
            }
            set
            {
                if (_firmwareUpdateState == value)
                {
                    return;
                }

                _firmwareUpdateState = value;
                Tracer.Trace("Firmware update state: " + value);

                var handler = StateChanged;
                if (handler != null)
                {
                    handler(null, value);
                }
            }
        }

        /// <summary>
        /// Opens the firmware update page for the paired dock of this serial number, or for the
        /// first paired dock when the serial number is empty. The command goes to the page.
        /// </summary>
        public static bool TryNavigateToUpdatePage(string command, string serialNumber)
        {
            Tracer.Trace(">>>");

            var frame = Window.Current.Content as Frame;
            if (frame == null)
            {
                Tracer.Trace("Frame is null.");
                return false;
            }

            var device = App.PairedDeviceContainer.PairedDevices
                .OfType<UsbDockDevice>()
                .FirstOrDefault(d => string.IsNullOrEmpty(serialNumber) || d.UsbSerialNumber == serialNumber);

            if (device == null)
            {
                Tracer.Trace("No paired USB dock for serial number '" + serialNumber + "'.");
                return false;
            }

            UsbSerialNumber = device.UsbSerialNumber;

            var parameters = new Dictionary<string, object>();
            parameters.Add("device", device);
            parameters.Add("command", command);

            Tracer.Trace("<<< navigating to update page of " + device.UsbSerialNumber + ", command: " + command);
            return frame.Navigate(typeof(FirmwareUpdatePage), parameters);
        }

        /// <summary>
        /// Follows the service's events: the phone battery (batteryevent), the dock going away and
        /// coming back after an update (usbdockevent) and the update's progress
        /// (updateprogressevent). Other and malformed events are traced and ignored.
        /// </summary>
        public static void OnRpcEvent(string dhEvent)
        {
            Tracer.Trace(">>>");

            IDictionary<string, string> values = DeviceStateEventParser.Parse(dhEvent);
            string eventName;
            if (values == null || !values.TryGetValue(RPCDefinitions.DH_EVENT_NAME, out eventName))
            {
                Tracer.Trace("<<< not an event: " + dhEvent);
                return;
            }

            if (eventName == RPCDefinitions.DH_BATTERY_EVENT)
            {
                OnBatteryEvent(values);
            }
            else if (eventName == RPCDefinitions.DH_USB_DOCK_EVENT)
            {
                OnUsbDockEvent(values);
            }
            else if (eventName == RPCDefinitions.DH_UPDATE_PROGRESS_EVENT)
            {
                OnUpdateProgressEvent(values);
            }

            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Keeps the screen from locking while the update runs. Held once, however often it is
        /// asked for.
        /// </summary>
        public static void PreventLock()
        {
            if (_displayRequest != null)
            {
                return;
            }

            Tracer.Trace("Preventing screen lock");
            _displayRequest = new DisplayRequest();
            _displayRequest.RequestActive();
        }

        /// <summary>
        /// Lets the screen lock again; nothing happens when the lock is not held.
        /// </summary>
        public static void ReleaseLock()
        {
            if (_displayRequest == null)
            {
                return;
            }

            Tracer.Trace("Releasing screen lock");
            _displayRequest.RequestRelease();
            _displayRequest = null;
        }

        private static void OnBatteryEvent(IDictionary<string, string> values)
        {
            string levelText;
            int level;
            if (!values.TryGetValue(RPCDefinitions.DH_BATTERY_LEVEL, out levelText) || !int.TryParse(levelText, out level))
            {
                Tracer.Trace("Battery event without a level");
                return;
            }

            // An update is not started on a low battery; once the level is back the update can
            // go on.
            if (level < LowBatteryLevel && FirmwareUpdateState == FirmwareUpdateState.Idle)
            {
                FirmwareUpdateState = FirmwareUpdateState.LowPower;
            }
            else if (level >= LowBatteryLevel && FirmwareUpdateState == FirmwareUpdateState.LowPower)
            {
                FirmwareUpdateState = FirmwareUpdateState.Idle;
            }
        }

        private static void OnUsbDockEvent(IDictionary<string, string> values)
        {
            if (!IsUpdatedDock(values))
            {
                return;
            }

            string connectedText;
            if (!values.TryGetValue(RPCDefinitions.DH_ACC_CONNECTED, out connectedText))
            {
                return;
            }

            // After an update the dock is power cycled: it goes away and comes back with the new
            // firmware.
            bool connected = connectedText == "1";
            if (!connected && FirmwareUpdateState == FirmwareUpdateState.WaitingForDisconnect)
            {
                FirmwareUpdateState = FirmwareUpdateState.DisconnectInProgress;
            }
            else if (connected && FirmwareUpdateState == FirmwareUpdateState.DisconnectInProgress)
            {
                FirmwareUpdateState = FirmwareUpdateState.Complete;
            }
        }

        private static void OnUpdateProgressEvent(IDictionary<string, string> values)
        {
            if (!IsUpdatedDock(values))
            {
                return;
            }

            string statusText;
            UpdateStatus status;
            if (!values.TryGetValue(RPCDefinitions.DH_UPDATE_STATUS, out statusText) || !TryParseUpdateStatus(statusText, out status))
            {
                Tracer.Trace("Update progress event without a known status");
                return;
            }

            string progressText;
            int progress = 0;
            if (values.TryGetValue(RPCDefinitions.DH_UPDATE_PROGRESS, out progressText) && !int.TryParse(progressText, out progress))
            {
                Tracer.Trace("Update progress is not a number: " + progressText);
                return;
            }

            Tracer.Trace(string.Format("Update status: {0}, progress: {1}", status, progress));

            // A completed update waits for the dock's power cycle; a failed one is over.
            if (status == UpdateStatus.Completed)
            {
                FirmwareUpdateState = FirmwareUpdateState.WaitingForDisconnect;
            }
            else if (status == UpdateStatus.Failed)
            {
                FirmwareUpdateState = FirmwareUpdateState.Idle;
            }

            var handler = UpdateStatusChanged;
            if (handler != null)
            {
                handler(null, new UpdateStatusEventArgs(status, progress));
            }
        }

        private static bool IsUpdatedDock(IDictionary<string, string> values)
        {
            string serialNumber;
            return string.IsNullOrEmpty(UsbSerialNumber) ||
                   !values.TryGetValue(RPCDefinitions.DH_USB_SERIAL_NUMBER, out serialNumber) ||
                   serialNumber == UsbSerialNumber;
        }

        private static bool TryParseUpdateStatus(string text, out UpdateStatus status)
        {
            switch (text)
            {
                case RPCDefinitions.DH_UPDATE_STATUS_IDLE:
                    status = UpdateStatus.Idle;
                    return true;
                case RPCDefinitions.DH_UPDATE_STATUS_ONGOING:
                    status = UpdateStatus.Ongoing;
                    return true;
                case RPCDefinitions.DH_UPDATE_STATUS_WAITING:
                    status = UpdateStatus.Waiting;
                    return true;
                case RPCDefinitions.DH_UPDATE_STATUS_COMPLETED:
                    status = UpdateStatus.Completed;
                    return true;
                case RPCDefinitions.DH_UPDATE_STATUS_FAILED:
                    status = UpdateStatus.Failed;
                    return true;
                default:
                    status = UpdateStatus.Idle;
                    return false;
            }
        }
    }
}
