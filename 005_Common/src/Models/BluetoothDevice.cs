/*
 * Models a Bluetooth accessory on top of Device, built from the same string property dictionary.
 * For connected devices it also reads feature flags, voice prompt language, battery level and
 * speed-dial state. Feature values are not kept on the object: every getter and setter goes
 * through the per-address settings store looked up from BluetoothAddress. Toggle setters first
 * send a change to the accessory through Rpc and store it only when that call returns 0.
 * Speed-dial calls open a short-lived RPCInterface of their own, and change notifications keep
 * bound UI, including the derived battery image and bubble text, in step.
 */
using Common.Utils;
using System;
using System.Collections.Generic;
using DeviceHub.ServiceWrapper;

namespace Common.Models
{
    public class BluetoothDevice : Device
    {
        /// <summary>
        /// Create a BluetoothDevice with properties
        /// </summary>
        public BluetoothDevice(IDictionary<string, string> properties, RPCInterface rpc = null)
            : base(properties)
        {
            Tracer.Trace(">>>");

            // Disconnected devices stop after the base constructor, so Rpc stays unset and
            // ChangedProperty keeps the base default of an empty string.
            if (IsConnected == false)
            {
                // only parse rest of the properties for connected devices
                return;
            }

            // Rpc must be assigned before the toggles below, because their setters do nothing
            // while Rpc is null; devices made by ParseProperties pass null, so the parsed toggle
            // values are neither sent nor stored.
            if (rpc != null && Rpc != rpc)
            {
                Rpc = rpc;
            }

            string value;
            if (properties.TryGetValue("changedproperty", out value))
            {
                ChangedProperty = value;
            }
            else
            {
                ChangedProperty = string.Empty;
            }

            if (properties.TryGetValue("voiceprompts", out value))
            {
                // Flags arrive as text and only exactly "1" counts as true, so "0", "true" or "01"
                // all give false.
                IsVoicePromptEnabled = (value == "1");
            }

            if(properties.TryGetValue("voicepromptslanguage",out value))
            {
                AccessoryVoicePromptLanguage = value;
            }

            if (properties.TryGetValue("multiconnection", out value))
            {
                IsMultiConnect = (value == "1");
            }

            if (properties.TryGetValue("redialstatus", out value))
            {
                IsRedial = (value == "1");
            }

            if (properties.TryGetValue("voiceuistatus", out value))
            {
                IsVoiceUiStatus = (value == "1");
            }

            if (properties.TryGetValue("batterylevel", out value))
            {
                // Convert.ToInt16 throws on non-numeric text or values beyond the Int16 range;
                // numeric values outside 0 to 100 parse but are dropped by the BatteryLevel
                // setter, e.g. "120" leaves the stored level unchanged.
                BatteryLevel = Convert.ToInt16(value);
            }

           
            // Turns a null stored contact into an empty string; an already-empty value hits the
            // setter's equality check and causes no write or notification.
            if (string.IsNullOrEmpty(SpeedDialDoublePressContact))
            {
                SpeedDialDoublePressContact = string.Empty;
            }

            if (string.IsNullOrEmpty(SpeedDialLongPressContact))
            {
                SpeedDialLongPressContact = string.Empty;
            }
        }

        /// <summary>
        /// Turns a raw device-state event string into a device, or returns null when the parser
        /// gives no dictionary; the result has no Rpc until a caller assigns one.
        /// </summary>
        public static BluetoothDevice ParseProperties(string deviceInfo)
        {
            IDictionary<string, string> properties = DeviceStateEventParser.Parse(deviceInfo);

            if (properties == null)
            {
                return null;
            }

            BluetoothDevice bluetoothDevice = new BluetoothDevice(properties, null);

            return bluetoothDevice;
        }

        /// <summary>
        /// Sends a speed-dial assignment for this address over a freshly opened RPCInterface and
        /// returns -1 when opening fails, otherwise the RPC's own code, where 0 means success. Only
        /// on success, and only for "ownactionkeylong" or "ownactionkeydouble", is the matching
        /// name and number cached in settings; other key types are sent but nothing is cached.
        /// </summary>
        public int SetSpeedDial(string keyType, string name, string number)
        {
            int ret = -1;
            RPCInterface rpcInterface = new RPCInterface();
            if (rpcInterface.Open(false) != 0)
            {
                return ret;
            }

            ret = rpcInterface.SetSpeedDial(BluetoothAddress, keyType, name, number, "actiondial");


            if (ret == 0 && keyType== "ownactionkeylong")
            {
                SpeedDialLongPressContact = name;
                SpeedDialLongPressContactNumber = number;
            }
            else if(ret == 0 && keyType == "ownactionkeydouble")
            {
                SpeedDialDoublePressContact = name;
                SpeedDialDoublePressContactNumber = number;
            }

            rpcInterface.Close();

            return ret;
        }

        /// <summary>
        /// Uses the same open, call and close pattern as SetSpeedDial, but clears the cached name
        /// and number for the matching key type whatever code the reset returns.
        /// </summary>
        public int ResetSpeedDial(string keyType)
        {
            int ret = -1;
            RPCInterface rpcInterface = new RPCInterface();
            if (rpcInterface.Open(false) != 0)
            {
                return ret;
            }

            ret = rpcInterface.ResetSpeedDial(BluetoothAddress, keyType);

            if (keyType == "ownactionkeylong")
            {
                SpeedDialLongPressContact = string.Empty;
                SpeedDialLongPressContactNumber = string.Empty;
            }
            else if(keyType == "ownactionkeydouble")
            {
                SpeedDialDoublePressContact = string.Empty;
                SpeedDialDoublePressContactNumber = string.Empty;
            }

            rpcInterface.Close();

            return ret;
        }

        /// <summary>
        /// Toggles Is Voice Prompt Enabled or not.
        /// </summary>
        public bool IsVoicePromptEnabled
        {
            get
            {
                return Settings.AllowAccessoryVoicePromptLanguage;
            }
            set
            {
                // The stored value and the notification change only if the value differs, Rpc is
                // set and the RPC returns 0; otherwise the getter keeps returning the old value.
                // The other toggle setters below follow the same pattern.
                if (Settings.AllowAccessoryVoicePromptLanguage != value && Rpc != null &&
                    0 == Rpc.EnableAccessoryVoicePrompt(BluetoothAddress, value))
                {
                    Settings.AllowAccessoryVoicePromptLanguage = value;
                    OnPropertyChanged("IsVoicePromptEnabled");
                }
            }
        }
       

        /// <summary>
        /// Accessory Voice Prompt Language
        /// </summary>
        public string AccessoryVoicePromptLanguage
        {
            get
            {
                return Settings.AccessoryVoicePromptLanguage;
            }
            set
            {
                // The language text is compared and sent as given, so only a value different from
                // the stored one reaches the accessory.
                if (Settings.AccessoryVoicePromptLanguage != value && Rpc != null &&
                    0 == Rpc.SetAccessoryVoicePromptLanguage(BluetoothAddress, value))
                {
                    Settings.AccessoryVoicePromptLanguage = value;
                    OnPropertyChanged("AccessoryVoicePromptLanguage");
                }
            }
        }
       
        /// <summary>
        /// Toggles Multi Connect or not.
        /// </summary>
        public bool IsMultiConnect
        {
            get
            {
                return Settings.AllowMultiConnect;
            }
            set
            {
                if (Settings.AllowMultiConnect != value && Rpc != null && 
                    0 == Rpc.EnableMulticonnection(BluetoothAddress, value))
                {
                    Settings.AllowMultiConnect = value;
                    OnPropertyChanged("IsMultiConnect");
                }
            }
        }

        /// <summary>
        /// Toggles Redial status or not.
        /// </summary>
        public bool IsRedial
        {
            get
            {
                return Settings.IsRedial;
            }
            set
            {
                if (Settings.IsRedial != value && Rpc != null &&
                    0 == Rpc.EnableRedial(BluetoothAddress, value))
                {              
                    Settings.IsRedial = value;
                    OnPropertyChanged("IsRedial");
                }
            }
        }

        /// <summary>
        /// Toggles VoiceUI status or not.
        /// </summary>
        public bool IsVoiceUiStatus
        {
            get
            {
                return Settings.IsVoiceUiStatus;
            }
            set
            {
                if (Settings.IsVoiceUiStatus != value && Rpc != null &&
                    0 == Rpc.EnableVoiceUiStatus(BluetoothAddress, value))
                {
                    Settings.IsVoiceUiStatus = value;
                    OnPropertyChanged("IsVoiceUiStatus");
                }
            }
        }

        /// <summary>
        /// Speed-dial fields are a local cache only: unlike the toggles they make no RPC call, and
        /// SetSpeedDial and ResetSpeedDial update them after their RPC.
        /// </summary>
        public string SpeedDialLongPressContact
        {
            get
            {
                return Settings.SpeedDialLongPressContact;
            }
            set
            {
                if (Settings.SpeedDialLongPressContact == value)
                {
                    return;
                }
                Settings.SpeedDialLongPressContact = value;
                OnPropertyChanged("SpeedDialLongPressContact");
            }
        }

        public string SpeedDialLongPressContactNumber
        {
            get
            {
                return Settings.SpeedDialLongPressContactNumber;
            }
            set
            {
                if (Settings.SpeedDialLongPressContactNumber == value)
                {
                    return;
                }
                Settings.SpeedDialLongPressContactNumber = value;
                OnPropertyChanged("SpeedDialLongPressContactNumber");
            }
        }

        public string SpeedDialDoublePressContact
        {
            get
            {
                return Settings.SpeedDialDoublePressContact;
            }
            set
            {
                if (Settings.SpeedDialDoublePressContact == value)
                {
                    return;
                }
                Settings.SpeedDialDoublePressContact = value;
                
                OnPropertyChanged("SpeedDialDoublePressContact");
            }
        }

        public string SpeedDialDoublePressContactNumber
        {
            get
            {
                return Settings.SpeedDialDoublePressContactNumber;
            }
            set
            {
                if (Settings.SpeedDialDoublePressContactNumber == value)
                {
                    return;
                }

                Settings.SpeedDialDoublePressContactNumber = value;
               
                OnPropertyChanged("SpeedDialDoublePressContactNumber");
            }
        }

        public int BatteryLevel
        {
            get
            {
                return Settings.BtDeviceBatteryLevel;
            }
            set
            {
                // Accepts 0 to 100 inclusive and silently ignores anything else, e.g. 101 or -1
                // keeps the previous level and raises no notification.
                if (value <0 || value >100)
                {
                    return;
                }

                Settings.BtDeviceBatteryLevel = value;

                // BatteryLevelImage and UseBubbleSubText are computed from the level and have no
                // setters, so they are notified here.
                OnPropertyChanged("BatteryLevel");
                OnPropertyChanged("BatteryLevelImage");
                OnPropertyChanged("UseBubbleSubText");

            }
        }

        public Windows.UI.Xaml.Media.Imaging.BitmapImage BatteryLevelImage
        {
            get
            {
                return ImageUtils.GetBatteryLevelImage(Settings.BtDeviceBatteryLevel);
            }
        }

        /// <summary>
        /// Used by the toggle setters; it stays null unless the constructor receives one for a
        /// connected device or a caller assigns it.
        /// </summary>
        public RPCInterface Rpc { get; set; }

        /// <summary>
        /// Device Name(Nick Name) - settable by user
        /// </summary>
        public string AccessoryName
        {
            get
            {
                // Reading can write: with no nickname, DisplayName (which then falls back to Name)
                // is saved as the nickname, and the base NickName setter then raises DeviceRenamed
                // and change notifications.
                if(string.IsNullOrEmpty(NickName))
                {
                    NickName = DisplayName;
                }
                return NickName;
            }

            set
            {
                this.NickName = value;
                OnPropertyChanged("AccessoryName");
            }
        }

        /// <summary>
        /// Hides the base Settings with the Bluetooth-specific interface, fetched from the factory
        /// by the current BluetoothAddress on every access rather than cached.
        /// </summary>
        private IBluetoothDeviceSettings Settings
        {
            get { return SettingsFactory.ForDevice(BluetoothAddress); }
        }

        public override string UseBubbleText
        {
            get
            {
                // Disconnected accessories show the configure prompt regardless of id.
                if (!IsConnected)
                {
                    return LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedConfigureText");
                }

                // Maps accessory ids to music, calls, or music-and-calls wording; unlisted ids
                // fall back to the music text.
                switch (this.AccessoryId)
                {
                    case AccessoryId.Md12:
                    case AccessoryId.JblPlayUp:
                    case AccessoryId.JblPowerUp:
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleMusicUseText");
                    case AccessoryId.Bh907:
                    case AccessoryId.Bh222:
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleCallsUseText");
                    case AccessoryId.Bh121:
                    case AccessoryId.Bh940:
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleMusicCallsUseText");
                    default:
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleMusicUseText");
                }
            }
        }

        public override string UseBubbleSubText
        {
            get
            {
                if (!IsConnected)
                {
                    return string.Empty;
                }

                // Battery text appears only for the listed ids and only while connected; other
                // ids, including one grouped with music in UseBubbleText, get an empty string. The
                // level fills argument 0 of the localized format string.
                AccessoryId aid = this.AccessoryId;
                switch (aid)
                {
                    case AccessoryId.Md12:
                    case AccessoryId.Bh121:
                    case AccessoryId.Bh907:
                    case AccessoryId.Bh940:
                    case AccessoryId.Bh222:
                    case AccessoryId.JblPlayUp:
                        return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubValueCardFindMyStuffBatterylevelText"), this.BatteryLevel);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Update properties from the other param device
        /// </summary>
        /// <param name="other">Other device</param>
        public override void UpdateProperties(Device other)
        {
            // The base copy runs first; each Bluetooth value then goes through its own setter, so
            // toggles reach settings only after a successful RPC on this instance, BatteryLevel
            // keeps its range check, and a null ChangedProperty is ignored.
            base.UpdateProperties(other);

            BluetoothDevice otherBluetooth = other as BluetoothDevice;

            this.ChangedProperty = otherBluetooth.ChangedProperty;
            this.IsVoicePromptEnabled = otherBluetooth.IsVoicePromptEnabled;
            this.AccessoryVoicePromptLanguage = otherBluetooth.AccessoryVoicePromptLanguage;
            this.IsRedial = otherBluetooth.IsRedial;
            this.IsMultiConnect = otherBluetooth.IsMultiConnect;
            this.IsVoiceUiStatus = otherBluetooth.IsVoiceUiStatus;
            this.BatteryLevel = otherBluetooth.BatteryLevel;
        }
    }
}
