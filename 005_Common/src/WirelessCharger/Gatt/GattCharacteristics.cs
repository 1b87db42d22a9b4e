/*
 * Holds the GATT characteristic identifiers of the wireless charger's custom service. Each shares
 * the base of the service UUID in GattServices and differs only in the leading field, so code
 * reading a connected charger compares characteristics against these values.
 */
using System;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace Common.WirelessCharger.Gatt
{
    public class GattCharacteristics
    {
        public static readonly Guid MyrskyProductId    = new Guid("{99003302-0000-1000-8000-0002ee000001}");
        public static readonly Guid LightIntensity = new Guid("{99003303-0000-1000-8000-0002ee000001}");
        public static readonly Guid BatteryLow = new Guid("{99003304-0000-1000-8000-0002ee000001}");
        public static readonly Guid DoubleBlink = new Guid("{99003305-0000-1000-8000-0002ee000001}");
        public static readonly Guid MyrskyRestoreFactory = new Guid("{99003306-0000-1000-8000-0002ee000001}");
    }
}
