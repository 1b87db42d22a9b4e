/*
 * Turns Bluetooth device events from an OEM trigger into toasts. For a "btdeviceevent" with an
 * address, it loads that device's settings and picks a display name. It may show a connection
 * toast on a plain connect event. On a battery-level change it shows a low-battery toast when
 * enabled, when the device is not charging, and when no warning was given in the last ten minutes.
 * Errors are traced and swallowed.
 */
using System;
using Windows.ApplicationModel.Background;
using System.Globalization;
using System.Collections.Generic;
using Common.Models;
using Common.Utils;
using Extensions = Common.Utils.Extensions;

namespace DeviceHub.Tasks
{
    internal sealed class ToastNotificationTask2 : IBackgroundTask
    {
        #region IBackgroundTask implementation
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Common.Utils.Tracer.Trace(">>>", TRACE_ZONE.GENERAL_INFO);
            try
            {
                IDictionary<string, string> details = Common.Utils.OemTrigger.ForTask(taskInstance, typeof(ToastNotificationTask2)).TriggerDetails;

                // Only Bluetooth device events are handled; every other event name leaves the task
                // with no effect.
                if (details.ContainsKey("eventname") && details["eventname"] == "btdeviceevent")
                {
                    Tracer.Trace(details["eventname"]);
                    if (details.ContainsKey("btaddress"))
                    {
                        string address = details["btaddress"];
                        // The textual address is converted to a numeric token, which keys the
                        // per-device settings.
                        ulong token = address.ToUlongFromBtAddress();
                        AccessorySettings settings = SettingsFactory.ForDevice(token);
                        String deviceNickname = settings.NickName;
                        // For address A the resume string is
                        // {type=toast,target=accessorypage,targetparameter=||A}; the doubled
                        // braces are literal.
                        string toastResume = string.Format(CultureInfo.InvariantCulture, "{{{0}={1},{2}={3},{4}=||{5}}}", "type", "toast", "target", "accessorypage", "targetparameter", address);

                        // The name falls back in order from the nickname to the stored settings
                        // name to the name in the trigger, and each step runs only while the name
                        // is still blank.
                        if (string.IsNullOrWhiteSpace(deviceNickname))
                        {
                            deviceNickname = settings.Name;
                        }

                        if (string.IsNullOrWhiteSpace(deviceNickname) && details.ContainsKey("name"))
                        {
                            deviceNickname = details["name"];
                        }

                        // A connection toast is considered only for a state event that is not a
                        // property change.
                        if (details.ContainsKey("state") && !details.ContainsKey("changedproperty") && details["state"] == "BDS_CONNECTED")
                        {
                            if (String.IsNullOrEmpty(settings.LaunchOnConnectApplicationId) || settings.LaunchOnConnectApplicationId.Length != 1)
                            {
                                return;
                            }

                            string toastConnected = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubDevicesConnectedStatusTileText"), deviceNickname);
                            Common.Utils.Utils.ShowToast(string.Format(toastConnected, deviceNickname), false, toastResume);

                        }


                        if (details.ContainsKey("changedproperty")
                            && details.ContainsKey("batterylevel")
                            && details["changedproperty"] == "batterylevel")
                        {

                            // A charging status of "1" ends the task, so no low-battery toast is
                            // shown while charging.
                            if (details.ContainsKey("chargingstatus") && details["chargingstatus"] == "1")
                            {//charging
                                return;
                            }
                            if (settings.ShowToastOnBatteryLow)
                            {
                                // Int32.Parse throws on a non-numeric level; the catch below
                                // traces the error.
                                int level = Int32.Parse(details["batterylevel"]);
                                if (level < PhoneBattery.Instance.BatteryLowTreshold)
                                {
                                    String toastText;
                                    // This throttles repeat warnings: a warning 5 minutes ago
                                    // suppresses the toast, while one 11 minutes ago lets it show
                                    // and resets the timestamp to now.
                                    if (settings.BatteryLowLevelWarned < DateTime.UtcNow.AddMinutes(-10))
                                    {
                                        toastText = LocalizationManager.GetString("NLNokiaDeviceHubBuiltInBatteryLowToastText");
                                        Common.Utils.Utils.ShowToast(string.Format(toastText, deviceNickname), false, toastResume);
                                        settings.BatteryLowLevelWarned = DateTime.UtcNow;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are traced at info level and not rethrown, so the caller continues
                // normally.
                Common.Utils.Tracer.Trace(String.Format("Failed to process toast notification task correcty {0}",ex), TRACE_ZONE.GENERAL_INFO);
            }
            finally
            {
                Common.Utils.Tracer.Trace("<<<");
            }
        }
        #endregion IBackgroundTask implementation
    }
}
