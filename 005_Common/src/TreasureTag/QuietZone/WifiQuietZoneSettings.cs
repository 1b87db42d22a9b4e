/*
 * Stores per-network quiet zone settings in an ObservableSettings container named
 * "WifiQuietZoneSettings_" plus the SSID, so each SSID has its own IsEnabled flag and display
 * name. Reads fall back to defaults instead of throwing.
 */
using Common.Utils;
using System;

namespace Common.TreasureTag.QuietZone
{
    public class WifiQuietZoneSettings : ObservableSettings
    {
        public const string NameBody = "WifiQuietZoneSettings_";
        public const string IsEnabledKey = "IsEnabled";
        public const string NameKey = "Name";

        readonly string _ssid;

        public WifiQuietZoneSettings(string ssid)
            : base(NameBody + ssid)
        {
            _ssid = ssid;
        }

        public bool IsEnabled
        {
            get
            {
                // A missing value or a failed read or cast gives false; the exception is only
                // traced.
                var isEnabled = false;
                try
                {
                    var val = Get(IsEnabledKey, null);
                    if (val != null)
                    {
                        isEnabled = (bool)val;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace(string.Format("IsEnabled get: cannot read setting. Ex:{0}", ex), TRACE_ZONE.ALL);
                }
                return isEnabled;
            }
            set
            {
                Set(IsEnabledKey, value);
            }
        }

        public string Name
        {
            get
            {
                // Defaults to the SSID, and a stored null or empty string also falls back to it,
                // so setting the name to "" makes the SSID show again.
                var name = _ssid;
                try
                {
                    var val = Get(WifiQuietZoneSettings.NameKey, null);
                    if ((val != null) && ((string)val != string.Empty))
                    {
                        name = (string)val;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace(string.Format("Name get: cannot read setting. Ex:{0}", ex), TRACE_ZONE.ALL);
                }
                return name;
            }
            set
            {
                Set(WifiQuietZoneSettings.NameKey, value);
            }
        }
    }
}
