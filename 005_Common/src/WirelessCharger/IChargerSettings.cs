/*
 * Settings for a wireless charger: brightness plus a night-mode start, end and brightness,
 * switches for notifications, connection state and manual mute, added to the shared accessory
 * settings.
 */
using System;
using Common.Utils;
using Common.Models;

namespace Common.WirelessCharger
{
    public interface IChargerSettings : IAccessorySettings
    {
        int Brightness { get; set; }
        TimeSpan NightModeStartTime { get; set; }
        TimeSpan NightModeEndTime { get; set; }
        int NightModeBrightness { get; set; }
        bool IsBatteryLowNotificationEnabled { get; set; }
        bool IsNotificationAppsEnabled { get; set; }
        ConnectionState ConnectionState { get; set; }
        bool IsMutedManually { get; set; }

        void SetBrightness(int brightness, bool IsDefault = false);
    }
}
