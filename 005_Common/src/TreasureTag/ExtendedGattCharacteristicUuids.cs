/*
 * Supplies characteristic GUIDs used alongside the platform's GattCharacteristicUuids, including
 * the KeyPress and MotionSensorAlert ids that RegisterGattTasks turns into background notification
 * triggers. The first two follow the standard Bluetooth base UUID form, with a 16-bit id in the
 * leading segment. The rest share one vendor base and differ only in that leading segment.
 */
namespace Common.TreasureTag
{
    using System;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;

    /// <summary>
    /// Each property derived from its hexadecimalid, e.g., GattCharacteristicUuids.BatteryLevel.
    /// </summary>
    public static class ExtendedGattCharacteristicUuids
    {
        /// <summary>
        /// Each getter parses its string into a new Guid on every access, so callers compare the
        /// values by value.
        /// </summary>
        public static Guid AlertLevel { get { return new Guid("{00002a06-0000-1000-8000-00805f9b34fb}"); } }

        public static Guid TxPowerLevel { get { return new Guid("{00002a07-0000-1000-8000-00805f9b34fb}"); } }

        /// <summary>
        /// The Guid string constructor accepts braces as optional, so these braceless literals
        /// parse the same way as the braced ones above.
        /// </summary>
        public static Guid AccessoryColor { get { return new Guid("90008801-0000-1000-8000-0002ee000001"); } }

        public static Guid PreciousApplication { get { return new Guid("90008803-0000-1000-8000-0002ee000001"); } }

        public static Guid SoftwareReset { get { return new Guid("90008804-0000-1000-8000-0002ee000001"); } }

        public static Guid ProximityAudio { get { return new Guid("90008805-0000-1000-8000-0002ee000001"); } }

        public static Guid AudioState { get { return new Guid("90008806-0000-1000-8000-0002ee000001"); } }

        public static Guid GearAccessory { get { return new Guid("90008807-0000-1000-8000-0002ee000001"); } }

        public static Guid KeyPress { get { return new Guid("90008808-0000-1000-8000-0002ee000001"); } }

        public static Guid MotionSensorThreshold { get { return new Guid("9000880A-0000-1000-8000-0002ee000001"); } }

        public static Guid MotionSensorAlert { get { return new Guid("9000880C-0000-1000-8000-0002ee000001"); } }

        public static Guid ValoraSettings { get { return new Guid("90008809-0000-1000-8000-0002ee000001"); } }
        
        public static Guid LinkLossAlert { get { return new Guid("9000880D-0000-1000-8000-0002ee000001"); } }

        public static Guid RssiThreshold { get { return new Guid("9000880E-0000-1000-8000-0002ee000001"); } }
    }
}
