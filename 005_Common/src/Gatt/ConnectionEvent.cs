using System;
using Windows.Devices.Bluetooth;

namespace Common.Gatt
{
    /// <summary>
    /// A connection status change and the time it was recorded.
    /// </summary>
    class ConnectionEvent
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public ConnectionEvent(DateTime timestamp, BluetoothConnectionStatus status)
        {
            Timestamp = timestamp;
            Status = status;
        }

        /// <summary>
        /// Is pairing key mismatch suspected?
        /// </summary>
        /// <param name="previousEvent">The preceding connection event</param>
        public bool IsPairingKeyMismatchSuspected(ConnectionEvent previousEvent)
        {
            // A mismatch is suspected only when the status flips and the new event follows the
            // previous one by less than 3 seconds. For example, a connect at 10.0 s followed by a
            // disconnect at 12.5 s counts. The previous event must not be null.
            return previousEvent.Status != this.Status && this.Timestamp - previousEvent.Timestamp < TimeSpan.FromSeconds(3);
        }

        /// <summary>
        /// The time at which the event was registered
        /// </summary>
        internal DateTime Timestamp { get; set; }

        /// <summary>
        /// The BT connection status.
        /// </summary>
        internal BluetoothConnectionStatus Status { get; set; }
    }
}
