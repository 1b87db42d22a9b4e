using System;
using Windows.Devices.Bluetooth;

namespace Common.Gatt
{
    /// <summary>
    /// Watches one device's connection status changes for the pattern of a pairing key mismatch:
    /// the link keeps flipping between connected and disconnected within seconds.
    /// </summary>
    class ConnectionMonitor
    {
        /// <summary>
        /// Quick flips in a row that count as a mismatch. One quick flip alone is an ordinary
        /// drop and reconnect.
        /// </summary>
        private const int MaxSuspectedFlips = 2;

        private ConnectionEvent _previousEvent;
        private int _suspectedFlips;

        /// <summary>
        /// Records the device's current status. Returns false when a pairing key mismatch is
        /// suspected, true while the connection behaves normally.
        /// </summary>
        public bool Inspect(BluetoothLEDevice device, object args)
        {
            var currentEvent = new ConnectionEvent(DateTime.UtcNow, device.ConnectionStatus);

            if (_previousEvent != null && currentEvent.IsPairingKeyMismatchSuspected(_previousEvent))
            {
                _suspectedFlips++;
            }
            else
            {
                _suspectedFlips = 0;
            }

            _previousEvent = currentEvent;

            return _suspectedFlips < MaxSuspectedFlips;
        }

        /// <summary>
        /// Forgets the recorded events.
        /// </summary>
        public void Reset()
        {
            _previousEvent = null;
            _suspectedFlips = 0;
        }
    }
}
