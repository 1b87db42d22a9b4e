/*
 * Supplies GATT service GUIDs for use with the characteristic ids: three in the Bluetooth base
 * UUID form, and NokiaConfig on the vendor base shared by ExtendedGattCharacteristicUuids.
 */
namespace Common.TreasureTag
{
    using System;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;

    /// <summary>
    /// Each property derived from its hexadecimalid, e.g., GattServiceUuids.HumanInterfaceDevice
    /// </summary>
    public static class ExtendedGattServiceUuids
    {
        public static Guid ImmediateAlert { get { return new Guid("{00001802-0000-1000-8000-00805f9b34fb}"); } }

        public static Guid LinkLoss { get { return new Guid("{00001803-0000-1000-8000-00805f9b34fb}"); } }

        public static Guid TxPower { get { return new Guid("{00001804-0000-1000-8000-00805f9b34fb}"); } }
        
        /// <summary>
        /// Service under which RegisterGattTasks looks up KeyPress and MotionSensorAlert.
        /// </summary>
        public static Guid NokiaConfig { get { return new Guid("{90008800-0000-1000-8000-0002ee000001}"); } }
    }
}
