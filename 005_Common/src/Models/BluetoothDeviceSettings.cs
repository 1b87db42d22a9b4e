using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Common.Utils;

namespace Common.Models
{
    /// <summary>
    /// Bluetooth device characteristics, some come from accessory 
    /// SDK, some come from accessory Bt characteristics.
    /// </summary>
    [Flags]
    internal enum DeviceCharacteristics
    {
        /// <summary>
        /// Each member is a distinct bit, so characteristics combine with | and are tested with
        /// &amp;. A new member needs the next free power of two, 0x20.
        /// </summary>
        LowEnergy = 0x01,
        ImmediateAlert = 0x02,
        LinkLoss = 0x04,
        TxPower = 0x08,
        HasName = 0x10
    }



    /// <summary>
    /// Defines the interface to the bluetooth accessory settings
    /// keys. Implementing classes needs to have constructors that
    /// accept a accessory key. This key will or will not include
    /// the paired device's address appended to the key depending 
    /// on the instantiatiating BluetoothAccessory's IBondless setting.
    /// </summary>
    public interface IBluetoothDeviceSettings : IAccessorySettings, INotifyPropertyChanged
    {

        /// <summary>
        /// Implementations raise PropertyChanged through INotifyPropertyChanged, so a setter that
        /// skips the notification leaves bound UI stale.
        /// </summary>
        bool AllowMultiConnect { get; set; }
        
        /// <summary>
        /// Each speed-dial gesture keeps a display contact and a separate number. The two are set
        /// independently, so they can disagree.
        /// </summary>
        string SpeedDialDoublePressContact { get; set; }

        string SpeedDialDoublePressContactNumber { get; set; }

        string SpeedDialLongPressContact { get; set; }

        string SpeedDialLongPressContactNumber { get; set; }

        bool IsRedial {get; set;}
        
        bool IsVoiceUiStatus { get; set; }

        /// <summary>
        /// The interface itself places no range on this value.
        /// </summary>
        int BtDeviceBatteryLevel { get; set; }

        string AccessoryVoicePromptLanguage { get; set; }

        bool AllowAccessoryVoicePromptLanguage { get; set; }
    }

}
