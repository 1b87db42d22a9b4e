/*
 * Settings for a tag accessory, adding connection state, alert level, manual mute, icon,
 * stability, quiet zone, motion detection and a forced firmware update page to the shared
 * accessory settings.
 */
using Common.Models;
using Common.Utils;

namespace Common.TreasureTag
{
    public interface IDeviceSettings : IAccessorySettings
    {
        ConnectionState ConnectionState { get; set; }
        AlertLevel AlertLevel { get; set; }
        bool IsMutedManually { get; set; }
        TagIconType TagIcon { get; set; }
        bool IsUnstable { get; set; }
        bool IsQuietZoneEnabled { get; set; }
        int MotionDetectorThreshold { get; set; }
        bool IsMotionDetectorEnabled { get; set; }
        bool FirmwareUpdatePageForced { get; set; }

        /// <summary>
        /// The isFromDevice flag defaults to false when callers omit it.
        /// </summary>
        void SetAlertLevel(AlertLevel alertLevel, bool isFromDevice = false);
    }
}
