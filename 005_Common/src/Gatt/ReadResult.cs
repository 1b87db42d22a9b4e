/*
 * Pairs the status of a GATT communication with the value read, so a caller gets both from one
 * return.
 */
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Common.Gatt
{
    public class ReadResult<T>
    {
        public GattCommunicationStatus GattCommunicationStatus { get; private set; }
        public T Value { get; private set; }

        public ReadResult(GattCommunicationStatus result, T value)
        {
            GattCommunicationStatus = result;
            Value = value;
        }
    }
}
