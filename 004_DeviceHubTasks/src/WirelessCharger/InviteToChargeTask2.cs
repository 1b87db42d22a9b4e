/*
 * Reads the battery level and charging flag from OEM trigger details and stores them on the
 * PhoneBattery singleton. It then shows the invite-to-charge prompt with the low-battery flag read
 * back from that singleton. Nothing is awaited, so no deferral is taken.
 */
using Common.Gatt;
using Common.Models;
using Common.Utils;
using Common.WirelessCharger;
using DeviceHub.Tasks;
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Background;


namespace DeviceHub.Tasks.WirelessCharger
{
    internal sealed class InviteToChargeTask2 : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            try
            {
                IDictionary<string, string> inputMap = OemTrigger.ForTask(taskInstance, typeof(InviteToChargeTask2)).TriggerDetails;
                if (null != inputMap)
                {
                    // Every key and value is traced before parsing, so the raw input is logged
                    // even when a parse below fails.
                    foreach (var i in inputMap)
                    {
                        Tracer.Trace(i.Key);
                        Tracer.Trace(i.Value);
                    }
                    var batteryLevel = Int32.Parse(inputMap["batterylevel"]);
                    var wrCharging = Int32.Parse(inputMap["charging"]);
                    // Only 1 means charging; 0, 2 or any other integer gives false.
                    var isCharging = (1 == wrCharging) ? true : false;
                    PhoneBattery.Instance.IsCharging = isCharging;
                    PhoneBattery.Instance.Level = batteryLevel;
                    
                    // The flag is read only after both values are stored.
                    var batteryLow = PhoneBattery.Instance.IsBatteryLow;

                    ChargerUtils.ShowInviteToCharge(batteryLow);
                }
                else
                {
                    Tracer.Trace("Trigger details are null.");
                }
            }
            catch (Exception ex)
            {
                // A missing key or a non-numeric value also ends up here.
                var debugString = String.Format("Failed to write battery low. Ex: "
                            + ex.Message);

                Tracer.Trace(debugString);
            }
            
        }
    }
}
