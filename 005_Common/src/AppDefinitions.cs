using Common.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace Common
{
  public static class AppDefinitions
  {
    //launch arguments for toast messages
    public const string ToastLaunchKeyType = "type"; //what is the content type?
    /// <summary>
    /// Read alongside ToastLaunchKeyType; the value names the page the app goes to after handling
    /// the toast.
    /// </summary>
    public const string ToastLaunchKeyTarget = "target"; //where to navigate after handling?
    public const string ToastLaunchKeyTargetParameter = "targetparameter"; //with what extra parameter?

    public const string ToastLaunchValueToast = "toast"; //the app should show an in-app toast and handle no navigation
    public const string ToastLaunchValueRestartPage = "restartpage"; //the app should restart on the indicated page
    public const string ToastLaunchValueAccessoryPage = "accessorypage"; //the app should navigate to the indicated accessory page, restarting if necessary
    public const string ToastLaunchValueUpdatePage = "updatepage"; //the app should navigate to the indicated update page, restarting if necessary
    public const string ToastLaunchValueMapPage = "map";

    /// <summary>
    /// Punctuation allowed in toast launch arguments besides letters and digits, enough for small
    /// key-value or list payloads.
    /// </summary>
    public static readonly char[] AllowedToastArgumentSpecialCharacters = new char[] { '{', '}', ':', ',', '+', '-', '=', '.', '|' };


    public const String TileIdApp = "App";

    //device battery low level warning
    public const int BatteryAlertLevel = 10; //warn at 10% battery level on a tag

    public const string AccessoryPivotNameUse = "Use";
    public const string AccessoryPivotNameConfigure = "Configure";
    public const string AccessoryPivotNameFind = "Find";

    public const string NavigateDevice = "device";
    public const string NavigatePivot = "pivot";
    public const string NavigateCommand = "command";
    public const string NavigateControl = "control";

    public const string VoiceCommandFind = "FindCommand";
    public const string VoiceCommandRing = "RingCommand";
    public const string VoiceCommandMute = "MuteCommand";
    public const string VoiceCommandUnmute = "UnmuteCommand";

    /// <summary>
    /// Both wired names read the same localized string, so a wired headset with and without mic
    /// shows the same name.
    /// </summary>
    public static readonly String WiredAudioWithMicName = LocalizationManager.GetString("NLDeviceHubWiredAudioAccessoryNameSmallText");
    public static readonly String WiredAudioName = LocalizationManager.GetString("NLDeviceHubWiredAudioAccessoryNameSmallText");
    /// <summary>
    /// Sentinel addresses at the top of the 64-bit range stand for wired and USB accessories that
    /// have no real Bluetooth address; they must stay distinct from each other.
    /// </summary>
    public const ulong WiredAudioWithMicAddress = 0xFFFFFFFFFFFFFFFF;
    public const ulong WiredAudioAddress = 0xFFFFFFFFFFFFFFFE;
    public const ulong UsbBluetoothAddress = 0xFFFFFFFFFFFFFFFD;

    /// <summary>
    /// Protocol names are matched as exact strings, so renaming one breaks every match against it.
    /// </summary>
    public const string AccessoriesProtocolName = "nokia-accessories";
    public const string ScreenSharingProtocolName = "devicehub-mirror";
    public const string FirmwareUpdateProtocolName = "dh-firmware-update";

    public const string DeviceNameFieldName = "device_name";
    public const string AddressFieldName = "address";

    public const string UpdateOsRequiredCommandName = "updaterequired";

    public const string PrivacyCustomDevicesUriSchemeName = "ms-settings:privacy-customdevices";
    public const string BluetoothSettingsUriSchemeName = "ms-settings-bluetooth:";

    public const string UsbDockSupportUriString = "http://www.support.example/mobile/support/hd-500";

    public const string DefaultVoiceGuidanceLanguage = "english";

    /// <summary>
    /// Read-only wrapper, so callers cannot add or remove languages; the default language stays
    /// first.
    /// </summary>
    public static readonly IList<string> VoiceGuidanceLanguages = new ReadOnlyCollection<string>(
        new List<string> { AppDefinitions.DefaultVoiceGuidanceLanguage, "chinese" });
  }
}
