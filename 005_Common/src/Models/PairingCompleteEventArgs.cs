/*
 * Carries the results of pairing and unpairing as values fixed in their constructors and read-only
 * to callers. The pairing result also records, at construction, whether its address counts as
 * first-time use.
 */
namespace Common.Models
{
    public class PairingCompletedEventArgs
    {
        public PairingCompletedEventArgs(ulong btAddress, int hResult, string name)
        {
            BtAddress = btAddress;
            HResult = hResult;
            Name = name;
            // Whether this accessory has not been set up on this phone before.
            FirstTimeUse = Common.Models.FirstTimeUse.IsFirstTime(btAddress);
        }

        public ulong BtAddress { get; private set; }

        public int HResult { get; private set; }

        public string Name { get; private set; }

        public bool FirstTimeUse { get; private set; }
    }

    public class UnpairCompletedEventArgs
    {
        /// <summary>
        /// Keeps only the address and a success flag, with no error code.
        /// </summary>
        public UnpairCompletedEventArgs(ulong bluetoothAddress, bool isSuccess)
        {
            BluetoothAddress = bluetoothAddress;
            IsSuccess = isSuccess;
        }

        public ulong BluetoothAddress { get; private set; }

        public bool IsSuccess { get; private set; }
    }
}
