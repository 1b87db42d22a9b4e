/*
 * After an update, re-registers the per-device Bluetooth background tasks and, when SSIDs are
 * saved, the WiFi task, all inside a lambda handed to the UI thread after a 500 ms delay. Each tag
 * is connected through a temporary GATT connection. It gets its tasks only when connected with a
 * device whose access status is Allowed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using Windows.Storage;
using Windows.Devices.Enumeration;

namespace Common.TreasureTag
{
    public static class TreasureTagUpdateHelper
    {
        public static void ExecutePostUpdate()
        {
            Tracer.Trace(zone: TRACE_ZONE.ALL);
            Execute.OnUiThread(async () =>
            {
                await Task.Delay(500);
                var treasureTagDevices = TreasureTagsHelper.GetAllTreasureTagDevices();
                foreach (var device in treasureTagDevices)
                {
                    var tempConnection = Common.Gatt.Connection.ForAddress(device.BluetoothAddress);
                    // Tags are handled one at a time: each connect is awaited before the next tag
                    // is tried.
                    await tempConnection.Connect();
                    if (tempConnection.IsConnected && tempConnection.Device != null)
                    {
                        var accessInformation = DeviceAccessInformation.CreateFromId(tempConnection.Device.DeviceId);
                        // A null access result or any status other than Allowed skips registration
                        // for this tag.
                        if (accessInformation != null && accessInformation.CurrentStatus == DeviceAccessStatus.Allowed)
                        {
                            BackgroundTaskHelper.RegisterBluetoothTasks(tempConnection.Device, device.AccessoryId);
                        }
                    }
                }

                // Register the WiFi background task when SSIDs are saved
                var wifiListsSettings = WifiQuietZoneListsSettings.Instance;
                List<String> allSavedSsids = wifiListsSettings.GetSavedSsidList();
                if (allSavedSsids.Count != 0)
                {
                    await WifiHelper.RegisterWiFiTask();
                }
            });
        }
    }
}
