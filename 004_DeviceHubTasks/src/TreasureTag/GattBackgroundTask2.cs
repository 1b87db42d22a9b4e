/*
 * Handles a GATT characteristic notification in the background. It first looks up the notifying
 * device's display name among the devices scanned from the configured device folder, then
 * dispatches on the characteristic UUID to key-press, battery-level or motion-alert handling. Key
 * presses and enabled motion alerts play an alert sound over an RPC connection and show a
 * localized toast with that name. Battery levels are written into per-device settings keyed by
 * Bluetooth address. The deferral is completed in a finally block, so completion is signalled even
 * when handling throws.
 */
using System;
using System.Linq;
using Windows.ApplicationModel.Background;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Background;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using DeviceHub.ServiceWrapper;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class GattBackgroundTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // The deferral keeps the task alive while the work below runs, and the finally block
            // completes it on every path.
            var deferral = taskInstance.GetDeferral();
            try
            {
                // The as cast yields null for any other trigger type, so that case is traced
                // instead of throwing.
                var details = taskInstance.TriggerDetails as
                    GattCharacteristicNotificationTriggerDetails;
                if (details != null)
                {
                    HandleGattChange(details);
                }
                else
                {
                    Tracer.Trace("Invalid task: " + taskInstance.TriggerDetails);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only traced and never propagate out of Run.
                Tracer.Trace(ex.ToString(), TRACE_ZONE.ERROR);
            }
            finally
            {
                Tracer.Trace("Deferral completed, running background task completed.");
                deferral.Complete();
            }
        }

        private void HandleGattChange(GattCharacteristicNotificationTriggerDetails details)
        {
            Tracer.Trace(string.Format("Gatt change: {0:B} value len: {1}", 
                details.Characteristic.Uuid, details.Value.Length));
            Tracer.Trace(string.Format("ExtendedGattCharacteristicUuids.KeyPress {0:B}",
                ExtendedGattCharacteristicUuids.KeyPress));
            Tracer.Trace(string.Format("GattCharacteristicUuids.BatteryLevel {0:B}",
                GattCharacteristicUuids.BatteryLevel));
            // Find my device
            string name = string.Empty;
            // If no scanned device matches the address, name stays empty, and the toasts are then
            // formatted with an empty name.
            var config = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            var devices = DeviceParser.Scan(config.DeviceFolder, null);
            foreach (Device d in devices)
            {
                // Devices are matched by their 64-bit Bluetooth address, and break keeps the first
                // match.
                if (d.BluetoothAddress == details.Characteristic.Service.Device.BluetoothAddress)
                {
                    name = d.DisplayName;
                    break;
                }
            }

            Tracer.Trace("Device name: " + name);
            // The {0:x} format prints the address as lowercase hexadecimal.
            Tracer.Trace(string.Format("address {0:x}", details.Characteristic.Service.Device.BluetoothAddress));
            Tracer.Trace(string.Format("device ID: {0}", details.Characteristic.Service.Device.DeviceId));
            // A UUID matching none of the three branches is only traced above and otherwise
            // ignored.
            if (details.Characteristic.Uuid == ExtendedGattCharacteristicUuids.KeyPress)
            {
                Tracer.Trace("Key press received.");
                // When this helper returns true for the device's address, the press produces no
                // sound and no toast.
                var isCameraOnForeground = Common.Utils.Utils.IsCameraOnForeground(details.Characteristic.Service.Device.BluetoothAddress);
                if (!isCameraOnForeground)
                {
                    HandleKeyPress(details, name);
                }
            }
            else if (details.Characteristic.Uuid == GattCharacteristicUuids.BatteryLevel)
            {
                Tracer.Trace("Treasure Tag battery level received.");
                HandleBatteryLevel(details, name);
            }
            else if (details.Characteristic.Uuid == ExtendedGattCharacteristicUuids.MotionSensorAlert)
            {
                Tracer.Trace("Motion alert.");
                HandleMotionAlert(details, name);
            }
        }

        private static void HandleKeyPress(GattCharacteristicNotificationTriggerDetails details, string name)
        {
            // Any nonzero value counts as a press that rings and shows a toast, while zero is only
            // traced.
            var keyOn = Common.Utils.Utils.ReadByte(details.Value);
            if (keyOn != 0)
            {
                Tracer.Trace("Show toast");
                PlayTagAlert();
                string toastText = LocalizationManager.GetString("NLPreciousTagRingingToastText");
                // The localized text is used as a format string, with the device name as its first
                // argument.
                Common.Utils.Utils.ShowToast(string.Format(toastText, name), true);
            }
            else
            {
                Tracer.Trace(string.Format("Key press off for {0}, {1:x}", 
                    name, details.Characteristic.Service.Device.BluetoothAddress));
            }
        }

        private static void HandleBatteryLevel(GattCharacteristicNotificationTriggerDetails details, string name)
        {
            var level = Common.Utils.Utils.ReadByte(details.Value);
            Tracer.Trace(
                string.Format("Treasure Tag battery level read for {0} addr:{1:x} level:{2}", 
                    name, details.Characteristic.Service.Device.BluetoothAddress, level));
            var settings = SettingsFactory.ForDevice(details.Characteristic.Service.Device.BluetoothAddress);
            // The value read is widened to int before it is stored, so a value of 85 is saved as
            // 85.
            settings.BatteryLevel = (int)level;
        }

        private static void HandleMotionAlert(GattCharacteristicNotificationTriggerDetails details, string name)
        {
            // Fire motion toast if needed
            if (Common.Utils.Utils.ReadByte(details.Value) != 0)
            {
                Tracer.Trace("Motion alert received from accessory");
                var settings = SettingsFactory.ForDevice(details.Characteristic.Service.Device.BluetoothAddress);
                // The per-device setting gates the alert, so with detection disabled a nonzero
                // alert only produces the trace above.
                if (settings.IsMotionDetectorEnabled)
                {
                    Tracer.Trace("Show motion alert toast");
                    PlayTagAlert();
                    string toastText = LocalizationManager.GetString("NLDeviceHubMotionGuardAlertToastText");
                    Common.Utils.Utils.ShowToast(string.Format(toastText, name), true);
                }
            }
        }

        private static void PlayTagAlert()
        {
            var rpc = new RPCInterface();
            // A return code of 0 is treated as success; any other code skips the sound and traces
            // the code.
            var rc = rpc.Open(false);
            if (rc == 0)
            {
                var path = TagAlertHelper.GetTagAlertFilePath();
                rpc.PlaySound(path, isRingtone: true);
            }
            else
            {
                Tracer.Trace(string.Format("playing motion alarm failed: {0}", rc));
            }
            // Close runs on both branches, including after a failed Open.
            rpc.Close();
        }
    }
}
