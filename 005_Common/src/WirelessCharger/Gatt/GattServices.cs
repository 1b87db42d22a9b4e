/*
 * Holds the UUID of the wireless charger's custom GATT service.
 */
using System;

namespace Common.WirelessCharger.Gatt
{
    public class GattServices
    {
        public static readonly Guid Service = new Guid("{99003301-0000-1000-8000-0002ee000001}");           // WirelessCharger   
    }
}
