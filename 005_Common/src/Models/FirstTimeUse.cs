/*
 * Records first-time-use facts in three local-settings containers: whether the app has been used,
 * whether the first-time flow has started for each Bluetooth address, whether a firmware update
 * check has run for each accessory id, and whether each address has been seen connected. Addresses
 * are keyed by their decimal string and accessory ids by their ToString text. All state is static
 * and set up by the static constructor. A session list links IsFirstTime and IsFreshlyConnected,
 * so an address first seen in this process is not also reported as freshly connected. Clear
 * deletes and recreates the containers and the list.
 */
namespace Common.Models
{
    using System.Collections.Generic;
    using Windows.Storage;

    public class FirstTimeUse
    {
        private static ApplicationDataContainer _ftuContainer;
        private static ApplicationDataContainer _firmwareUpdateContainer;
        private static ApplicationDataContainer _freshlyConnectedContainer;
        /// <summary>
        /// Addresses that IsFirstTime reported as new during this process; kept only in memory.
        /// </summary>
        private static List<ulong> _sessionData;

        static FirstTimeUse()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            // Always opens the container if it exists and creates it otherwise, so stored flags
            // survive restarts.
            _ftuContainer = localSettings.CreateContainer("FirstTimeUse", ApplicationDataCreateDisposition.Always);
            _firmwareUpdateContainer = localSettings.CreateContainer("FirmwareUpdate", ApplicationDataCreateDisposition.Always);
            _freshlyConnectedContainer = localSettings.CreateContainer("FreshlyConnected", ApplicationDataCreateDisposition.Always);
            _sessionData = new List<ulong>();
        }

        public static bool IsFirstTimeApplicationUse()
        {
            var ret = false;
            lock (_ftuContainer)
            {
                // Any stored value, even false, counts as used; the key stays null until
                // SetFirstTimeApplicationUseCompleted writes it.
                ret = (_ftuContainer.Values["Application"] == null);
            }

            return ret;
        }

        public static void SetFirstTimeApplicationUseCompleted(bool completed)
        {
            _ftuContainer.Values["Application"] = completed;
        }

        public static bool IsFirstTime(ulong bluetoothAddress)
        {
            lock (_ftuContainer)
            {
                var address = bluetoothAddress.ToString();
                // Returns true until SetFtuStarted writes this address, and each true result
                // appends the address to the session list again, so the list can hold duplicates.
                if (_ftuContainer.Values[address] != null)
                {
                    return false;
                }
                _sessionData.Add(bluetoothAddress);
            }

            return true;
        }

        public static bool IsFirstFirmwareUpdateCheck(AccessoryId accessoryId)
        {
            bool ret;

            lock (_firmwareUpdateContainer)
            {
                var key = accessoryId.ToString();

                // Only the presence of the key matters; FirmwareUpdateCheckedForAccessory is what
                // adds it.
                ret = (!_firmwareUpdateContainer.Values.ContainsKey(key));
            }

            return ret;

        }

        public static void FirmwareUpdateCheckedForAccessory(AccessoryId accessoryId)
        {
            lock (_firmwareUpdateContainer)
            {
                var key = accessoryId.ToString();

                // Returns early so a key that is already present is not added a second time.
                if (_firmwareUpdateContainer.Values[key] != null)
                {
                    return;
                }
                _firmwareUpdateContainer.Values.Add(key, true);
            }
        }

        public static void SetFtuStarted(ulong bluetoothAddress)
        {
            lock (_ftuContainer)
            {
                var address = bluetoothAddress.ToString();
                _ftuContainer.Values[address] = true;
            }
        }

        /// <summary>
        /// Yields true at most once per address until ForgetConnection: the first call writes the
        /// marker and later calls find it. Even that first call returns false for an address
        /// IsFirstTime added this session, e.g. IsFirstTime(42) then IsFreshlyConnected(42) gives
        /// false.
        /// </summary>
        public static bool IsFreshlyConnected(ulong bluetoothAddress)
        {
            lock (_freshlyConnectedContainer)
            {                
                var address = bluetoothAddress.ToString();
                if (_freshlyConnectedContainer.Values[address] != null)
                {
                    return false;
                }
                _freshlyConnectedContainer.Values[address] = true;
                return !_sessionData.Contains(bluetoothAddress);
            }
        }

        public static void ForgetConnection(ulong bluetoothAddress)
        {
            lock (_freshlyConnectedContainer)
            {
                var address = bluetoothAddress.ToString();
                _sessionData.Remove(bluetoothAddress);
                // Writing null lets the null check in IsFreshlyConnected pass again; List.Remove
                // drops only one occurrence of the address.
                _freshlyConnectedContainer.Values[address] = null;
            }
        }

        public static void Clear()
        {
            var localSettings = ApplicationData.Current.LocalSettings;
            localSettings.DeleteContainer("FirstTimeUse");
            localSettings.DeleteContainer("FirmwareUpdate");
            localSettings.DeleteContainer("FreshlyConnected");
            // Fresh containers are assigned to the static fields so later calls use the recreated
            // storage, not the deleted containers.
            _freshlyConnectedContainer = localSettings.CreateContainer("FreshlyConnected", ApplicationDataCreateDisposition.Always);
            _firmwareUpdateContainer = localSettings.CreateContainer("FirmwareUpdate", ApplicationDataCreateDisposition.Always);
            _ftuContainer = localSettings.CreateContainer("FirstTimeUse", ApplicationDataCreateDisposition.Always);
            _sessionData = new List<ulong>();

        }

        /// <summary>
        /// A true result here means the accessory is one of those listed with a first-time flow; a
        /// null device returns true as well.
        /// </summary>
        public static bool IsFirstTimeUseFlowSupported(BaseDevice device)
        {
            if (device == null)
            {
                //In case of virtual device, we have to assume ftu available

                return true;
            }

            //Accessories that have an FTU flow
            if (device.AccessoryId == AccessoryId.WirelessCharger ||
                device.AccessoryId == AccessoryId.TreasureTag || 
                device.AccessoryId == AccessoryId.TreasureTagMini || 
                device.AccessoryId == AccessoryId.Valora ||
                device.AccessoryId == AccessoryId.Bh121 ||
                device.AccessoryId == AccessoryId.Bh222 ||
                device.AccessoryId == AccessoryId.Bh907 ||
                device.AccessoryId == AccessoryId.Bh940 ||
                device.AccessoryId == AccessoryId.GenericGear ||
                device.AccessoryId == AccessoryId.Iivana ||
                device.AccessoryId == AccessoryId.JblPlayUp || 
                device.AccessoryId == AccessoryId.JblPowerUp ||
                device.AccessoryId == AccessoryId.Lulu ||
                device.AccessoryId == AccessoryId.Md12 ||
                device.AccessoryId == AccessoryId.Murano ||
                device.AccessoryId == AccessoryId.Pisa)
            {
                return true;
            }

            return false;
        }
    }
}
