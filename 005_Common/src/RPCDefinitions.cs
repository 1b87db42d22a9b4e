/*
 * Gathers the string keys and values exchanged with the service over RPC: event names,
 * property-map keys, device and radio state values, update status values and firmware file names.
 * Callers match these strings exactly when they read or build IDictionary<string, string> property
 * maps, as UsbDockDevice does for error, connected, serial number, MCU version and update status.
 * Every member is a const, so its value is copied at compile time into each assembly that uses it,
 * and changing one means rebuilding those callers as well. Some keys share a value, so within one
 * map they name the same entry.
 */
using System;

namespace Common
{
    /// <summary>
    /// Contains only constants and no instance state, so it never needs to be instantiated.
    /// </summary>
    public class RPCDefinitions
    {
        #region Deviice Hub identification and settings
        public const string DH_APP = "DEVICEHUB_APP";
        public const string DH_CONFIG_BATTERY = "battery";
        public const string DH_CONFIG_GENERAL_BT_DEVICE = "3partybtdevice";

        public const string DH_EVENT_NAME = "eventname";
        public const string DEVICE_NAME = "name";
        public const string DEVICE_DISCONNECT_TIMESTAMP = "disconnecttime";
        public const string DEVICE_BT_ADDRESS = "btaddress";
        /// <summary>
        /// Same value as DH_CONFIG_LOCATION, so in a single map these two keys refer to one entry.
        /// </summary>
        public const string DEVICE_LOCATION = "location";
        public const string DEVICE_BT_COD = "cod";
        public const string DEVICE_BT_STATE = "state";
        public const string DEVICE_CHANGED_PROPERTIES = "changedproperty";
        #endregion

        #region kuikka specific constants

        public const string DH_CONFIG_KUIKKA_BT_DEVICE = "kuikkabtdevice";
        public const string DH_CONFIG_CONNECT_ACTION = "connectaction";

        public const string DH_CONFIG_DISCONNECT_LAUNCH_APP = "disconnectlaunchapp";

        public const string DH_CONFIG_BATTERYLOW_ACTION = "batterylowaction";
        public const string DH_REPEATED_DISCONNECTION = "repeateddisconnection";

        // Input parameter for IDictionary of RPC invoke to retrieve the installed app info of Dock. 
        public const string DH_RESOLVEDEVICETYPE = "resolvedevicetype";
        // Output parameter of IDictionary of RPC invoke to get info of installed app by deviceId. Return as List<IDictionary<string, string>>
        public const string DH_GETAPP_ICON = "appiconpath"; // return icon path, uri type
        public const string DH_GETALLAPPS_INFO = "appsinfo";
        public const string DH_GETNOTIFYAPP_GUID = "notifyappguid"; // return notify app GUID
        // Phone internal property for get sequential installed apps, Device class

        public const string DH_GET_CHANGED_APP = "getchangedapp";

        #region Kuikka Device specific constant
        public const string DEVICE_PROPERTY_NIGHTMODE = "nightmode";
        public const string DEVICE_PROPERTY_APP_NOTIFICATION = "appnotify";
        public const string DEVICE_PROPERTY_UNPAIR = "unpair";

        /// <summary>
        /// The value is a prefix of DEVICE_WIRED_HEADSET_WITH_MIC, so a prefix or contains check on
        /// this string also matches the longer one.
        /// </summary>
        public const string DEVICE_WIRED_HEADSET = "wiredheadset";

        #endregion
        #endregion

        #region Other constants
        public const string DH_STOP_BT_EVENT = "stopbtevent";
        /// <summary>
        /// Start and stop values are a pair; each is a distinct lowercase string, so comparing
        /// against either one never matches the other.
        /// </summary>
        public const string DH_START_BT_EVENT = "startbtevent";
        #endregion


        #region USB Dock specific constants
        public const string DEVICE_WIRED_HEADSET_WITH_MIC = "wiredheadsetwithmic";
        #endregion

        public const string DH_BT_RADIO = "btradio";
        public const string DEVICE_PROPERTY_TOAST = "toast";

        #region Events
        // Event either contains message of device state change OR radio state change
        public const string BT_DEVICE_EVENT = "btdeviceevent";
        public const string BT_RADIO_EVENT = "btradioevent";
        public const string WLAN_EVENT = "wlanevent";
        
        public const string DH_BATTERY_EVENT = "batteryevent";


        //K5e Dock Event
        public const string DH_USB_DOCK_EVENT = "usbdockevent";
        public const string DH_USB_DOCK_TOAST_EVENT = "usbdocktoastevent";
        public const string DH_UPDATE_PROGRESS_EVENT = "updateprogressevent";

        // Box Rarity Device tracking
        public const string DH_BATTERY_LEVEL = "batterylevel";
        public const string DH_BATTERY_CHARGING = "charging";
        #endregion

        #region System settings constants
        public const string DH_CONFIG_LOCATION = "location";
        /// <summary>
        /// UsbDockDevice parses this value as an integer and treats only 1 as connected, setting
        /// both DeviceState and IsConnected from it.
        /// </summary>
        public const string DH_ACC_CONNECTED = "connected";
        /// <summary>
        /// UsbDockDevice parses this value with int.Parse into its Error property, so the service
        /// must send digits here.
        /// </summary>
        public const string DH_USB_ERROR = "error";

        /// <summary>
        /// UsbDockDevice stores this value unchanged in UsbSerialNumber.
        /// </summary>
        public const string DH_USB_SERIAL_NUMBER = "usbserialnumber";

        #endregion

        #region Package setting constants
        public const string DH_UNINSTALL_APP = "uninstall";
        public const string DH_LAUNCH_ACC_SETTING = "launchaccsetting";
        public const string DH_LAUNCH_APP = "launchapp";

        #endregion


        #region  kuikka

        /// <summary>
        /// Same value as DH_BATTERY_LEVEL, so the dock's battery key and this device's battery key
        /// read the same entry in a map.
        /// </summary>
        public const string KUIKKA_DEVICE_PROPERTY_BATTERY_LEVEL = "batterylevel";
        public const string KUIKKA_DEVICE_PROPERTY_VOICE_PROMPTS = "voiceprompts";
        public const string KUIKKA_DEVICE_PROPERT_VOICE_PROMPTS_LANGUAGE = "voicepromptslanguage";
        public const string KUIKKA_DEVICE_PROPERTY_MULTICONNECTION = "multiconnection";
        public const string KUIKKA_DEVICE_PROPERTY_FIRMWARE_VERSION = "firmwareversion";
        public const string KUIKKA_DEVICE_PROPERTY_HARDWARE_VERSION = "hardwareversion";

        // RPC for get status
        public const string KUIKKA_DEVICE_PROPERTY_BluetoothName = "bluetoothname";
        public const string KUIKKA_DEVICE_PROPERTY_TalkTime = "talktime";
        /// <summary>
        /// Among the status keys in this block, this is the only value with an upper-case letter,
        /// so an ordinal lookup must use the exact casing shown.
        /// </summary>
        public const string KUIKKA_DEVICE_PROPERTY_PlaybackTime = "playBackTime";
        public const string KUIKKA_DEVICE_PROPERTY_StandbyTime = "standbytime";
        public const string KUIKKA_DEVICE_PROPERTY_ChargingTime = "chargingtime";
        public const string KUIKKA_DEVICE_PROPERTY_ChargingStatus = "chargingstatus";
        public const string KUIKKA_DEVICE_PROPERTY_SoundPressure = "soundpresure";
        public const string KUIKKA_DEVICE_PROPERTY_VoiceUIStatus = "voiceuistatus";
        public const string KUIKKA_DEVICE_PROPERTY_InitialVolume = "initialvolume";
        public const string KUIKKA_DEVICE_PROPERTY_MicStatus = "micstatus";
        public const string KUIKKA_DEVICE_PROPERTY_DialStatus = "dialstatus";
        public const string KUIKKA_DEVICE_PROPERTY_RedialStatus = "redialstatus";
        public const string KUIKKA_DEVICE_PROPERTY_LedStatus = "ledstatus";
        public const string KUIKKA_DEVICE_PROPERTY_SoftwareVersion = "softwareversion";
        public const string KUIKKA_DEVICE_PROPERTY_AccessoryModel = "accessorymodel";
        public const string KUIKKA_DEVICE_PROPERTY_SignalStrength = "signalstrength";
        public const string KUIKKA_DEVICE_PROPERTY_SoftwareVariant = "softwarevariant";

        // RPC for set 
        public const string KUIKKA_DEVICE_PROPERTY_RestoreFactorySetting = "restorefactorysetting";
        public const string KUIKKA_DEVICE_PROPERTY_RESETDEVICE = "resetdevice";
        public const string KUIKKA_DEVICE_PROPERTY_PowerOffDevice = "poweroffdevice";
        public const string KUIKKA_DEVICE_PROPERTY_ProductColor = "productcolor";

        // RPC for S button customization
        public const string KUIKKA_DEVICE_PROPERTY_SPEED_DIAL_LONGPRESS = "longpress";
        public const string KUIKKA_DEVICE_PROPERTY_SPEED_DIAL_DOUBLEPRESS = "doublepress";
        public const string KUIKKA_DEVICE_OWN_ACTION_SPEED_DIAL = "actiondial";
        public const string KUIKKA_DEVICE_OWN_ACTION_KEY_LONG = "ownactionkeylong";
        public const string KUIKKA_DEVICE_OWN_ACTION_KEY_DOUBLE = "ownactionkeydouble";
        public const string KUIKKA_DEVICE_OWN_ACTION_KEY_SHORT = "ownactionkeyshort";
        public const string KUIKKA_DEVICE_PROPERTY_SPEED_DIAL_ENABLE = "enablespeeddial";
        public const string KUIKKA_DEVICE_PROPERTY_SPEED_DIAL_DISABLE = "disablespeeddial";
        #endregion

        //PLNT values in DeviceStateChangedEvent, they are coming from Bluetooth Device Services.
        public const string DH_BDS_CONNECTED = "BDS_CONNECTED";
        public const string DH_BDS_CONNECTING = "BDS_CONNECTING";
        public const string DH_BDS_DISCONNECTING = "BDS_DISCONNECTING";
        public const string DH_BDS_NOT_VISIBLE = "BDS_NOT_VISIBLE";
        public const string DH_BDS_PAIRED = "BDS_PAIRED";
        public const string DH_BDS_PAIRING = "BDS_PAIRING";
        public const string DH_BDS_UNPAIRING = "BDS_UNPAIRING";
        public const string DH_BDS_VISIBLE = "BDS_VISIBLE";
        public const string DH_BDS_UNKNOWN = "BDS_UNKNOWN";



        // Value in RadioStateChangedEvent 
        // PLNT(Bluetooth Radio service) values in DeviceStateChangedEvent, they are coming from Bluetooth Device Services.
        public const string DH_BRS_UNKNOWN = "DH_BRS_UNKNOWN"; // Hardware issues
        public const string DH_BRS_NO_HARDWARE = "DH_BRS_NO_HARDWARE";
        public const string DH_BRS_DISABLED = "DH_BRS_DISABLED";
        public const string DH_BRS_ENABLING = "DH_BRS_ENABLING";
        public const string DH_BRS_ENABLED = "DH_BRS_ENABLED";
        public const string DH_BRS_DISABLING = "DH_BRS_DISABLING";
        /// <summary>
        /// The install and uninstall values use a PLNT_ prefix, and they are kept beside the radio
        /// states in the same group.
        /// </summary>
        public const string DH_APP_INSTALL_FINISHED = "PLNT_APP_INSTALL_FINISHED";
        public const string DH_APP_UNINSTALL_FINISHED = "PLNT_APP_UNINSTALL_FINISHED";

        //WLAN service
        public const string DH_WLAN_OFF = "DH_WLAN_OFF";
        public const string DH_WLAN_NOT_CONNECTED = "DH_WLAN_NOT_CONNECTED";
        /// <summary>
        /// The three WLAN values are the states that can be reported under WLAN_EVENT.
        /// </summary>
        public const string DH_WLAN_CONNECTED = "DH_WLAN_CONNECTED";

        // For DeviceUpdateInfo
        public const string DH_HW_VERSION = "hwversion";
        /// <summary>
        /// UsbDockDevice reads this key into McuVersionNumber, both at construction and again when
        /// its properties are refreshed.
        /// </summary>
        public const string DH_MCU_FIRMWARE_VERSION = "mcufwversion";
        public const string DH_PD_FIRMWARE_VERSION = "pdfwversion";
        public const string DH_ANX7737_FIRMWARE_VERSION = "anx7737fwversion";
        public const string DH_ANX7750_FIRMWARE_VERSION = "anx7750fwversion";
        public const string DH_UPDATE_TYPE = "updatetype";
        public const string DH_UPDATE_FIRMWARE = "updatefw";

        // Firmware filenames
        public const string DH_MCU_LOW_FW_FILENAME = "mculow.dfu";
        public const string DH_MCU_HIGH_FW_FILENAME = "mcuhigh.dfu";
        public const string DH_PD_FW_FILENAME = "pd.dfu";
        public const string DH_ANX7737_FW_FILENAME = "anx7737.dfu";
        public const string DH_ANX7750_FW_FILENAME = "anx7750.dfu";

        public const string DH_MCU_LOW_INF_FILENAME = "mculow.inf";
        public const string DH_MCU_HIGH_INF_FILENAME = "mcuhigh.inf";
        public const string DH_PD_INF_FILENAME = "pd.inf";
        public const string DH_ANX7737_INF_FILENAME = "anx7737.inf";
        public const string DH_ANX7750_INF_FILENAME = "anx7750.inf";

        // Fw Update packailng
        public const string DH_FW_ENCRYPTED = "encrypted";

        /// <summary>
        /// The plain and LVT error codes use separate keys, so both can be present in one map.
        /// </summary>
        public const string DH_USB_DOCK_ERROR_CODE = "usbdockerrorcode";
        public const string DH_USB_DOCK_LVT_ERROR_CODE = "usbdocklvterrorcode";

        // Values for DH_UPDATE_STATUS
        public const string DH_UPDATE_STATUS = "updatestatus";
        /// <summary>
        /// These are the values expected under DH_UPDATE_STATUS; UsbDockDevice keeps the raw string
        /// in UpdateStatus without checking it against this set.
        /// </summary>
        public const string DH_UPDATE_STATUS_IDLE = "idle";
        public const string DH_UPDATE_STATUS_ONGOING = "ongoing";
        public const string DH_UPDATE_STATUS_WAITING = "waiting";
        public const string DH_UPDATE_STATUS_COMPLETED = "completed";
        public const string DH_UPDATE_STATUS_FAILED = "failed";
        /// <summary>
        /// This is a key for the progress value, not one of the status values, even though it sits
        /// in this group.
        /// </summary>
        public const string DH_UPDATE_PROGRESS = "progress";

        // Configuration action
        public const string DH_CONFIG_UPDATE_ACTION = "updateaction";
        /// <summary>
        /// String is the System type that the string keyword aliases, so these members have the
        /// same type as the rest; the using System line is what makes String resolve.
        /// </summary>
        public const String DH_CONFIG_UPDATE_FINISHED = "updateactionfinished";


        public const String DH_SHELL_LOCKED = "shelllocked";
        public const String DEVICE_NFC = "nfc";
        /// <summary>
        /// NFC serial numbers use their own key, separate from DH_USB_SERIAL_NUMBER.
        /// </summary>
        public const String DH_NFC_SERIAL_NUMBER = "nfcserialnumber";
    }
}
