/*
 * Mirrors native Bluetooth radio, device and connection states as managed enums, along with
 * inquiry modes and authentication requirements; members without explicit values count up from the
 * one before.
 */
using System.Runtime.InteropServices;

namespace BtConnectionManager
{
    /// <summary>
    /// This is a port for native code enums
    /// </summary>

    public enum BluetoothRadioState 
    {
        Unknown = 0,
        /// <summary>
        /// NoHardware is 1 and Disabling is 5, so inserting a member here shifts every later value.
        /// </summary>
        NoHardware,
        Disabled,
        Enabling,
        Enabled,
        Disabling,
    };

    public enum BluetoothDeviceState
    {
        NotVisible = 0,
        Visible,
        Paired,
        Pairing,
        Connecting,
        Connected,
        Disconnecting,
        Unpairing,
        Unpaired,
    };


    public enum BluetoothConnectionState
    {
        Disconnected = 0,
        Connecting,
        Connected,
        Disconnecting,
    };

    public enum InquiryMode
    {
        None = 0,
        Limited,
        General,
        /// <summary>
        /// Off and Normal add no values; they equal None (0) and General (2).
        /// </summary>
        Off = None,
        Normal = General
    };

    public enum AuthenticationRequirements
    {
        MITMProtectionNotRequired = 0,
        MITMProtectionRequired = 1,
        MITMProtectionNotRequiredBonding = 2,
        MITMProtectionRequiredBonding = 3,
        MITMProtectionNotRequiredGeneralBonding = 4,
        MITMProtectionRequiredGeneralBonding = 5,
        /// <summary>
        /// 255 stands well apart from the 0 to 5 range used above.
        /// </summary>
        MITMProtectionNotDefined = 255,
    };

}
