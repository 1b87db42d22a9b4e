using System;
using System.Collections.Generic;
using Windows.Storage;

namespace Common.Utils
{
    /// <summary>
    /// Hands out one AccessorySettings per Bluetooth address, so every caller shares the same
    /// instance and sees its PropertyChanged events. The settings container is named by the
    /// address in decimal.
    /// </summary>
    public static class SettingsFactory
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<ulong, AccessorySettings> _settings = new Dictionary<ulong, AccessorySettings>();

        /// <summary>
        /// The settings of the device with this address; created on first use.
        /// </summary>
        public static AccessorySettings ForDevice(ulong address)
        {
            lock (_lock)
            {
                AccessorySettings settings;
                if (!_settings.TryGetValue(address, out settings))
                {
                    settings = new AccessorySettings(address.ToString());
                    _settings.Add(address, settings);
                }

                return settings;
            }
        }

        /// <summary>
        /// The settings of the device named by a platform device id (its "Dev_" part carries the
        /// address). Null when the id holds no address or no settings were ever stored for it.
        /// </summary>
        public static AccessorySettings ForDevice(string deviceId)
        {
            ulong address = BleUtils.DeviceIdToBluetoothAddress(deviceId);
            if (address == 0)
            {
                return null;
            }

            lock (_lock)
            {
                AccessorySettings settings;
                if (_settings.TryGetValue(address, out settings))
                {
                    return settings;
                }

                if (!ApplicationData.Current.LocalSettings.Containers.ContainsKey(address.ToString()))
                {
                    return null;
                }

                return ForDevice(address);
            }
        }

        /// <summary>
        /// Deletes the stored settings of this address. A later ForDevice starts from defaults.
        /// </summary>
        public static void Delete(ulong address)
        {
            AccessorySettings settings;
            lock (_lock)
            {
                if (_settings.TryGetValue(address, out settings))
                {
                    _settings.Remove(address);
                }
            }

            if (settings != null)
            {
                // Marks the instance deleted, so holders of it no longer write to the store.
                settings.Delete();
            }
            else
            {
                ApplicationData.Current.LocalSettings.DeleteContainer(address.ToString());
            }
        }
    }
}
