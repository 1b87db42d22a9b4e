/*
 * Mirrors the Bluetooth radio's on/off state into a persisted, observable setting named
 * BluetoothRadioState. The constructor seeds the value and registers this object with the
 * connection manager, whose RadioStateChanged callback is the only caller of the ConnectionStatus
 * setter.
 */
namespace Common.Models
{
    using BtConnectionManager;
    using Utils;

    public class BluetoothRadioState : ObservableSettings, IBtCommandCallback, IBtConnectionObserverCallback
    {
        private const string ConnectionStatusKey = "ConnectionStatus";

        public BluetoothRadioState() : base("BluetoothRadioState")
        {
            // Seeds false only when nothing is stored, so a value from an earlier run is kept; the
            // getter's unboxing cast needs this key to be present.
            if (!this.ContainsKey(ConnectionStatusKey))
                this.Set(ConnectionStatusKey, false);

            int reg;
            // The registration id returned through reg is discarded.
            Helper.BtConnectionManager.RegisterCallback(this, out reg);
        }

        public enum Status { Off, On }

        public Status ConnectionStatus
        {
            get
            {
                var value = (bool)this.Get(ConnectionStatusKey, null);

                if (!value)
                {
                    return Status.Off;
                }
                else
                {
                    return Status.On;
                }

            }
            private set
            {
                var intValue = value == Status.On;
                this.Set(ConnectionStatusKey, intValue);
            }
        }

        public void CommandCompleted(int pvContext, int hrError)
        {
            
        }

        public void RadioStateChanged(global::BtConnectionManager.BluetoothRadioState state)
        {
            // Only Enabled counts as On; every other radio state maps to Off.
            ConnectionStatus = state == global::BtConnectionManager.BluetoothRadioState.Enabled ? Status.On : Status.Off;
        }

        public void RemoteDeviceChanged(ulong btAddr, BluetoothDeviceState eState, uint dwClassOfDevice, string wszName)
        {
        }

        public void ProfileConnectionChanged(ulong btAddr, ref System.Guid guidProfile, BluetoothConnectionState eState)
        {
           
        }

        public void InitializationComplete()
        {
           
        }

        
    }
}
