/*
 * Persists per-accessory settings through the Get and Set of the ObservableSettings base, and
 * keeps a stored snapshot of default values so callers can tell whether anything has changed. When
 * constructed with a name that parses as an unsigned 64-bit number, it saves that number as
 * BluetoothAddress and then loads or creates a composite of defaults under the DefaultSettings
 * key, together with an in-memory map of current values for the same keys. Tracked setters write
 * the stored value, copy it into that map, and then recompute IsUsingDefaultSettings by comparing
 * the map with the defaults. The Set…(value, isDefault) methods update the default before the
 * current value. ResetDefaultSettings copies the current values into the defaults once, guarded by
 * a persisted flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Common.Models;
using Common.TreasureTag;
using Common.WirelessCharger;
using Newtonsoft.Json;
using Windows.Storage;

namespace Common.Utils
{
    public class AccessorySettings : ObservableSettings, IDeviceSettings, IBluetoothDeviceSettings, IChargerSettings, IAccessorySettings
    {
        /// <summary>
        /// Keys under which values are read and written through Get and Set; the keys added in
        /// SetUpDefaultValues also take part in the default comparison.
        /// </summary>
        public const string IsBlinkingKey = "IsBlinking";
        public const string IsBatteryLowKey = "IsBatteryLow";
        public const string IsNotificationAppsEnabledKey = "IsNotificationAppsEnabled";
        public const string BrightnessKey = "Brightness";
        public const string NightModeStartTimeKey = "NightModeStartTime";
        public const string NightModeEndTimeKey = "NightModeEndTime";
        public const string NightModeBrightnessKey = "NightModeBrightness";
        public const string AllowMultiConnectKey = "AllowMultiConnect";
        public const string SpeedDialDoublePressContactKey = "SpeedDialDoublePressContact";
        public const string SpeedDialDoublePressContactNumberKey = "SpeedDialDoublePressContactNumber";
        public const string SpeedDialLongPressContactKey = "SpeedDialLongPressContact";
        public const string SpeedDialLongPressContactNumberKey = "SpeedDialLongPressContactNumber";
        public const string IsRedialKey = "IsRedial";
        public const string IsVoiceUiStatusKey = "IsVoiceUiStatus";
        public const string BtDeviceBatteryLevelKey = "BtDeviceBatteryLevel";
        public const string AccessoryVoicePromptLanguageKey = "AccessoryVoicePromptLanguage";
        public const string AllowAccessoryVoicePromptLanguageKey = "AllowAccessoryVoicePromptLanguage";
        public const string BluetoothAddressKey = "BluetoothAddress";
        public const string DeviceIdKey = "DeviceId";
        public const string BatteryLevelKey = "BatteryLevel";
        public const string BatteryLowLevelWarnedKey = "BatteryLowLevelWarned";
        public const string NickNameKey = "NickName";
        public const string PinnedKey = "IsPinned";
        public const string LaunchOnConnectApplicationIdKey = "LaunchOnConnectApplicationId";
        public const string LaunchOnConnectApplicationNameKey = "LaunchOnConnectApplicationName";
        public const string ShowToastOnBatteryLowKey = "ShowToastOnBatteryLow";
        public const string ApplicationGridItemsKey = "ApplicationGridItems";
        public const string UsingDefaultSettingsKey = "UsingDefaultSettings";
        public const string ValueCardTypeKey = "ValueCardType";
        public const string IsUnstableKey = "IsUnstable";

        /// <summary>
        /// Prepending any device settings key with this will make it device settings specific
        /// </summary>
        public const string NameBody = "TreasureTagDeviceSettings_";

        /// <summary>
        /// These keys are used by plain Get/Set properties; of them only AlertLevelKey and
        /// IsQuietZoneEnabledKey are part of the default snapshot.
        /// </summary>
        public const string NameKey = "Name";
        public const string ConnectionStateKey = "ConnectionState";
        public const string ConnectionErrorStateKey = "ConnectionErrorState";
        public const string AlertLevelKey = "AlertLevel";
        public const string IsMutedManuallyKey = "IsMutedManually";
        public const string TagIconKey = "TagIconType";
        public const string IsQuietZoneEnabledKey = "IsQuietZoneEnabled";
        public const string MotionDetectorThresholdKey = "MotionDetectorThreshold";
        public const string IsMotionDetectorEnabledKey = "IsMotionDetectorEnabled";

        public const string FirmwareUpdatePageForcedKey = "FirmwareUpdatePageForced";

        /// <summary>
        /// Container key of the composite that holds the default values, and key of the flag that
        /// makes ResetDefaultSettings run only once.
        /// </summary>
        private const string _defaultSettingsName = "DefaultSettings";
        private const string _defaultSettingsResetKey = "DefaultSettingsReset";


        /// <summary>
        /// Holds the default values keyed like the tracked settings; SetDefaultSetting and
        /// ResetDefaultSettings write it back to the container after changing it.
        /// </summary>
        private ApplicationDataCompositeValue _defaultSettings;
        /// <summary>
        /// Mirror of the current value for each default key, kept up to date by the tracked setters
        /// so that isUsingDefaultSettings can compare without reading storage.
        /// </summary>
        private ApplicationDataCompositeValue _currentSettings; // current settings


        /// <summary>
        /// Starts as true and is first computed in SetUpDefaultValues; it is not loaded from the
        /// stored UsingDefaultSettings value.
        /// </summary>
        bool _isUsingDefaultSettings = true;

        /// <summary>
        /// Leaves both composites unset, because SetUpDefaultValues runs only from the named
        /// constructor.
        /// </summary>
        public AccessorySettings()
            : base()
        {
        }

        /// <summary>
        /// The defaults are set up only when the name is a decimal unsigned 64-bit number; any
        /// other name leaves both composites unset.
        /// </summary>
        public AccessorySettings(string name)
            : base(name)
        {
            // The parsed number becomes the BluetoothAddress before the defaults are built, so it
            // is already stored when SetUpDefaultValues runs.
            ulong btAddress;
            if (UInt64.TryParse(name, out btAddress))
            {
                BluetoothAddress = btAddress;
                SetUpDefaultValues();
            }
        }


        /// <summary>
        /// On first use, builds the default snapshot from whatever the getters return (stored
        /// values or their fallbacks), so the defaults equal the current state and the flag starts
        /// true. On later runs it rebuilds the current-value map from storage.
        /// </summary>
        private void SetUpDefaultValues()
        {
            // current values
            if (!Container.Values.ContainsKey(_defaultSettingsName))
            {
                // Each entry takes the getter's current result; for example, NightModeStartTime
                // yields 22:00 when nothing is stored.
                var cdv = new ApplicationDataCompositeValue();
                cdv.Add(IsBatteryLowKey, IsBatteryLowNotificationEnabled);
                cdv.Add(IsNotificationAppsEnabledKey, IsNotificationAppsEnabled);
                cdv.Add(BrightnessKey, Brightness);
                cdv.Add(NightModeStartTimeKey, NightModeStartTime);
                cdv.Add(NightModeEndTimeKey, NightModeEndTime);
                cdv.Add(NightModeBrightnessKey, NightModeBrightness);
                cdv.Add(AllowMultiConnectKey, AllowMultiConnect);
                cdv.Add(SpeedDialDoublePressContactKey, SpeedDialDoublePressContact);
                cdv.Add(SpeedDialDoublePressContactNumberKey, SpeedDialDoublePressContactNumber);
                cdv.Add(SpeedDialLongPressContactKey, SpeedDialLongPressContact);
                cdv.Add(SpeedDialLongPressContactNumberKey, SpeedDialLongPressContactNumber);
                cdv.Add(IsVoiceUiStatusKey, IsVoiceUiStatus);
                cdv.Add(IsRedialKey, IsRedial);
                cdv.Add(AccessoryVoicePromptLanguageKey, AccessoryVoicePromptLanguage);
                cdv.Add(AllowAccessoryVoicePromptLanguageKey, AllowAccessoryVoicePromptLanguage);
                cdv.Add(LaunchOnConnectApplicationIdKey, LaunchOnConnectApplicationId);
                cdv.Add(LaunchOnConnectApplicationNameKey, LaunchOnConnectApplicationName);
                cdv.Add(ShowToastOnBatteryLowKey, ShowToastOnBatteryLow);
                // Grid items start as an empty string. After the setter stores any JSON, even "[]"
                // for an empty list, the text differs from "", so the settings no longer count as
                // default.
                cdv.Add(ApplicationGridItemsKey, String.Empty);
                // Both enums are stored as int, so isUsingDefaultSettings compares them in its int
                // branch and the setters mirror them as int too.
                cdv.Add(ValueCardTypeKey, (int)ValueCardType);
                cdv.Add(AlertLevelKey, (int)AlertLevel);
                cdv.Add(IsQuietZoneEnabledKey, IsQuietZoneEnabled);

                // The same composite object serves as the current map on first run, so current and
                // default start identical.
                Container.Values[_defaultSettingsName] = cdv;
                _currentSettings = cdv;
            }
            else
            {
                // The stored defaults decide which keys are tracked; a key added to the first-run
                // list later is not picked up for devices whose defaults already exist.
                var composite = (ApplicationDataCompositeValue)Container.Values[_defaultSettingsName];
                _currentSettings = new ApplicationDataCompositeValue();
                foreach (var item in composite)
                {
                    // Only keys present in the stored defaults are tracked. A value never stored
                    // comes back from Get as its stored default.
                    _currentSettings.Add(item.Key, Get(item.Key, item.Value));
                }
            }
            // Both branches end by reading the defaults back from the container, so
            // _defaultSettings always reflects what is stored.
            _defaultSettings = (ApplicationDataCompositeValue)Container.Values[_defaultSettingsName];
            // Assigned to the field directly, bypassing the property setter, so no PropertyChanged
            // event fires and nothing is persisted during construction.
            _isUsingDefaultSettings = isUsingDefaultSettings();
        }
        /// <summary>
        /// Takes the current values as the new defaults, but only the first time; once
        /// DefaultSettingsSet is true, later calls do nothing.
        /// </summary>
        public void ResetDefaultSettings()
        {
            // Checking the persisted flag keeps defaults already written once from being
            // overwritten again, including after a restart.
            if (!DefaultSettingsSet)
            {
                foreach (var item in _currentSettings)
                {
                    _defaultSettings[item.Key] = item.Value;
                }
                // The container entry is reassigned after the loop so the changed composite is
                // written back; changing the in-memory object alone would not store it.
                Container.Values[_defaultSettingsName] = _defaultSettings; // serialization done.
                DefaultSettingsSet = true;
            }
        }

        /// <summary>
        /// Default settings has already been set by TCU and should not be overwritten.
        /// </summary>
        public bool DefaultSettingsSet
        {
            // Reads false when the flag has never been written.
            get { return (bool)Get(_defaultSettingsResetKey, false); }
            // Only true is ever written, so setting false has no effect and the flag cannot be
            // cleared through this property.
            set { if (value) { Set(_defaultSettingsResetKey, value); } }
        }

        /// <summary>
        /// Overwrites one default and stores the whole composite again; a key that is not yet
        /// present is traced and then added anyway.
        /// </summary>
        private void SetDefaultSetting(string key, object value)
        {
            if (!_defaultSettings.ContainsKey(key))
            {
                Tracer.Trace("Setting key (" + key + ") not found.", TRACE_ZONE.ALL);
            }
            _defaultSettings[key] = value;
            Container.Values[_defaultSettingsName] = _defaultSettings; // serialization done.
        }

        public string NickName
        {
            get
            {
                var nickName = Get(NickNameKey, string.Empty);
                // Maps a stored null to an empty string, so callers never see null from this
                // getter.
                return nickName != null ? nickName as string : string.Empty;
            }
            set { Set(NickNameKey, value); }
        }

        public bool IsPinned
        {
            get
            {
                var pinned = Get(PinnedKey, false);
                return pinned != null && (bool)pinned;
            }

            set { Set(PinnedKey, value); }
        }

        public int BatteryLevel
        {
            get
            {
                // Falls back to 100 when no level is stored, and again if Get returns null.
                var batt = Get(BatteryLevelKey, 100);
                return batt != null ? (int)batt : 100;
            }

            set { Set(BatteryLevelKey, value); }
        }

        public ulong BluetoothAddress
        {
            // Reads 0 when no address is stored, which is the case for instances made with the
            // parameterless constructor.
            get { return (ulong)Get(BluetoothAddressKey, (ulong)0); }
            set { Set(BluetoothAddressKey, value); }
        }

        public string DeviceId
        {
            get { return (string)Get(DeviceIdKey, string.Empty); }
            set { Set(DeviceIdKey, value); }
        }

        public ValueCardType ValueCardType
        {
            get
            {
                return (ValueCardType)Get(ValueCardTypeKey, ValueCardType.NoValueCard); 
            }
            set
            {
                // Written as int so that the value in storage, the mirrored value and the default,
                // which is also an int, all share a type.
                Set(ValueCardTypeKey, (int)value);
                _currentSettings[ValueCardTypeKey] = (int)value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// With isDefault the default is changed first; the property assignment then recomputes the
        /// flag against the new default. For example, SetValueCardType(x, true) leaves the card
        /// entry equal to its default.
        /// </summary>
        public void SetValueCardType(ValueCardType valueCard, bool isDefault = false)
        {
            if (isDefault)
            {
                SetDefaultSetting(ValueCardTypeKey, (int)valueCard);
            }
            ValueCardType = valueCard;
        }

        /// <summary>
        /// Uses NameKey, which is separate from NickName and from the constructor's name argument.
        /// </summary>
        public string Name
        {
            get { return (string)Get(NameKey, string.Empty); }
            set { Set(NameKey, value); }
        }

        /// <summary>
        /// Persists the value and raises PropertyChanged only when it actually changes, so repeated
        /// recomputation with the same result makes no writes.
        /// </summary>
        public bool IsUsingDefaultSettings
        {
            get { return _isUsingDefaultSettings; }
            set
            {
                if (_isUsingDefaultSettings != value)
                {
                    _isUsingDefaultSettings = value;
                    Set(UsingDefaultSettingsKey, value);
                    OnPropertyChanged("IsUsingDefaultSettings");
                }
            }
        }

        /// <summary>
        /// Compares every tracked current value with its default and returns false at the first
        /// difference; the default's runtime type decides whether the comparison is done as bool,
        /// int, string or TimeSpan.
        /// </summary>
        private bool isUsingDefaultSettings()
        {
            bool isUsingDefaultSettingsStatus = true;

            // Check settings with default setting values and set flag if different.
            object valueb;
            Type valueType; 
            foreach (var item in _currentSettings)
            {
                // A null default for a key counts as a difference.
                valueb = _defaultSettings[item.Key];
                if (valueb != null)
                {
                    valueType = valueb.GetType();
                    if (valueType == typeof(bool))
                    {
                        if ((bool)item.Value != (bool)valueb)
                        {
                            isUsingDefaultSettingsStatus = false;
                            break;
                        }
                    }
                    else if (valueType == typeof(int))
                    {
                        if ((int)item.Value != (int)valueb)
                        {
                            isUsingDefaultSettingsStatus = false;
                            break;
                        }
                    }
                    else if (valueType == typeof(string))
                    {
                        if ((string)item.Value != (string)valueb)
                        {
                            isUsingDefaultSettingsStatus = false;
                            break;
                        }
                    }
                    else if (valueType == typeof(TimeSpan))
                    {
                        if ((TimeSpan)item.Value != (TimeSpan)valueb)
                        {
                            isUsingDefaultSettingsStatus = false;
                            break;
                        }
                    }
                    else
                    {
                        // Values of any other type are traced and treated as matching, so they
                        // never make the result false.
                        Tracer.Trace("Unhandled type: " + valueType.ToString(), TRACE_ZONE.ALL);    
                    }
                }
                else
                {
                    // The key of an entry in the current map is its dictionary key, so the else
                    // branch is not reached for it.
                    if (item.Key != null)
                    {
                        isUsingDefaultSettingsStatus = false;
                        break;
                    }
                    else
                    {
                        continue; //nothing to do.
                    }
                }
            }

            return isUsingDefaultSettingsStatus;
        }

        /// <summary>
        /// Setting the state also clears the error state to None, so an error must be set after the
        /// connection state or it is lost.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get { return (ConnectionState)Get(ConnectionStateKey, ConnectionState.Idle); }
            set
            {
                Set(ConnectionStateKey, value);
                Set(ConnectionErrorStateKey, ConnectionErrorState.None);
            }
        }

        public ConnectionErrorState ConnectionErrorState
        {
            get { return (ConnectionErrorState)Get(ConnectionErrorStateKey, ConnectionErrorState.None); }
            set { Set(ConnectionErrorStateKey, value); }
        }
        public AlertLevel AlertLevel
        {
            get { return (AlertLevel)Get(AlertLevelKey, AlertLevel.Unknown); }
            set
            {
                // The enum is stored as is, while the mirror gets its int value to match the int
                // default built in SetUpDefaultValues.
                Set(AlertLevelKey, value);
                _currentSettings[AlertLevelKey] = (int)value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Follows the same order as SetValueCardType: the default is updated first, so the
        /// recomputation sees the new default.
        /// </summary>
        public void SetAlertLevel(AlertLevel alertLevel, bool isDefault = false)
        {
            if (isDefault)
            {
                SetDefaultSetting(AlertLevelKey, (int)alertLevel);
            }
            AlertLevel = alertLevel;
        }

        public bool IsMutedManually
        {
            get { return (bool)Get(IsMutedManuallyKey, false); }
            set { Set(IsMutedManuallyKey, value); }
        }

        public TagIconType TagIcon
        {
            // Falls back to TagIconType.Default when no icon is stored.
            get { return (TagIconType)Get(TagIconKey, TagIconType.Default); }
            set
            {
                // When Get returns null, the icon is written and announced unconditionally.
                // Otherwise PropertyChanged fires only if the new icon differs from the stored
                // one.
                object valueType = Get(TagIconKey);
                if (valueType != null)
                {
                    if (value != (TagIconType)Get(TagIconKey))
                    {
                        Set(TagIconKey, value);
                        OnPropertyChanged("TagIcon");
                    }
                    else { /* ignore */ }
                }
                else 
                {
                    Set(TagIconKey, value);
                    OnPropertyChanged("TagIcon");
                }
            }
        }

        public bool IsUnstable
        {
            get { return (bool)Get(IsUnstableKey, false); }
            set { Set(IsUnstableKey, value); }
        }

        /// <summary>
        /// One of the tag settings included in the default snapshot; its setter recomputes
        /// IsUsingDefaultSettings like the accessory settings do.
        /// </summary>
        public bool IsQuietZoneEnabled
        {
            get { return (bool)Get(IsQuietZoneEnabledKey, false); }
            set
            {
                Set(IsQuietZoneEnabledKey, value);
                _currentSettings[IsQuietZoneEnabledKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Falls back to 50 when no threshold is stored.
        /// </summary>
        public int MotionDetectorThreshold
        {
            get { return (int)Get(MotionDetectorThresholdKey, 50); }
            set { Set(MotionDetectorThresholdKey, value); }
        }

        public bool IsMotionDetectorEnabled
        {
            get { return (bool)Get(IsMotionDetectorEnabledKey, false); }
            set { Set(IsMotionDetectorEnabledKey, value); ;}
        }
        public bool FirmwareUpdatePageForced
        {
            get { return (bool)Get(FirmwareUpdatePageForcedKey, false); }
            set { Set(FirmwareUpdatePageForcedKey, value); ;}
        }

        /// <summary>
        /// Fallback is true, so a device with no stored value starts with its default snapshot
        /// entry set to true.
        /// </summary>
        public bool AllowMultiConnect
        {
            get { return (bool)Get(AllowMultiConnectKey, true); }
            set
            {
                Set(AllowMultiConnectKey, value);
                _currentSettings[AllowMultiConnectKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }


        /// <summary>
        /// The contact and number setters each update one tracked entry, so changing only the name
        /// or only the number is enough to make the settings non-default.
        /// </summary>
        public string SpeedDialDoublePressContact
        {
            get { return (string)Get(SpeedDialDoublePressContactKey, string.Empty); }
            set
            {
                Set(SpeedDialDoublePressContactKey, value);
                _currentSettings[SpeedDialDoublePressContactKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string SpeedDialDoublePressContactNumber
        {
            get { return (string)Get(SpeedDialDoublePressContactNumberKey, string.Empty); }
            set
            {
                Set(SpeedDialDoublePressContactNumberKey, value);
                _currentSettings[SpeedDialDoublePressContactNumberKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string SpeedDialLongPressContact
        {
            get { return (string)Get(SpeedDialLongPressContactKey, string.Empty); }
            set
            {
                Set(SpeedDialLongPressContactKey, value);
                _currentSettings[SpeedDialLongPressContactKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string SpeedDialLongPressContactNumber
        {
            get { return (string)Get(SpeedDialLongPressContactNumberKey, string.Empty); }
            set
            {
                Set(SpeedDialLongPressContactNumberKey, value);
                _currentSettings[SpeedDialLongPressContactNumberKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public bool IsRedial
        {
            // Fallback true; tracked like the other default-snapshot settings.
            get { return (bool)Get(IsRedialKey, true); }
            set
            {
                Set(IsRedialKey, value);
                _currentSettings[IsRedialKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Writes storage only; unlike the setters above, it does not touch _currentSettings or
        /// recompute IsUsingDefaultSettings.
        /// </summary>
        public bool IsVoiceUiStatus
        {
            get { return (bool)Get(IsVoiceUiStatusKey, true); }
            set { Set(IsVoiceUiStatusKey, value); }
        }

        /// <summary>
        /// Separate from BatteryLevel, with its own key and the same fallback of 100.
        /// </summary>
        public int BtDeviceBatteryLevel
        {
            get { return (int)Get(BtDeviceBatteryLevelKey, 100); }
            set { Set(BtDeviceBatteryLevelKey, value); }
        }

        public bool AllowAccessoryVoicePromptLanguage
        {
            get { return (bool)Get(AllowAccessoryVoicePromptLanguageKey, true); }
            set
            {
                Set(AllowAccessoryVoicePromptLanguageKey, value);
                _currentSettings[AllowAccessoryVoicePromptLanguageKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string AccessoryVoicePromptLanguage
        {
            // Falls back to "english" when no language is stored.
            get { return (string)Get(AccessoryVoicePromptLanguageKey, "english"); }
            set
            {
                Set(AccessoryVoicePromptLanguageKey, value);
                _currentSettings[AccessoryVoicePromptLanguageKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public int Brightness
        {
            get { return (int)Get(BrightnessKey, 0); }
            set
            {
                Set(BrightnessKey, value);
                _currentSettings[BrightnessKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Brightness example: with a default of 3, SetBrightness(5, true) sets the default to 5
        /// and then the current value to 5, so the brightness entry matches. SetBrightness(5) alone
        /// leaves the default at 3 and makes the flag false.
        /// </summary>
        public void SetBrightness(int brightness, bool isDefault = false)
        {
            if (isDefault)
            {
                SetDefaultSetting(BrightnessKey, brightness);
            }
            Brightness = brightness;
        }
        
        public TimeSpan NightModeStartTime
        {
            // Falls back to 22:00; the snapshot stores TimeSpan values, so the comparison takes
            // its TimeSpan branch.
            get { return (TimeSpan)Get(NightModeStartTimeKey, new TimeSpan(22, 0, 0)); }
            set
            {
                Set(NightModeStartTimeKey, value);
                _currentSettings[NightModeStartTimeKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public TimeSpan NightModeEndTime
        {
            // Falls back to 07:00.
            get { return (TimeSpan)Get(NightModeEndTimeKey, new TimeSpan(7, 0, 0)); }
            set
            {
                Set(NightModeEndTimeKey, value);
                _currentSettings[NightModeEndTimeKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public int NightModeBrightness
        {
            get { return (int)Get(NightModeBrightnessKey, 0); }
            set
            {
                Set(NightModeBrightnessKey, value);
                _currentSettings[NightModeBrightnessKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Same default-then-current order as SetBrightness, applied to the night-mode brightness
        /// key.
        /// </summary>
        public void SetNightModeBrigthness(int brightness, bool isDefault = false)
        {
            if (isDefault)
            {
                SetDefaultSetting(NightModeBrightnessKey, brightness);
            }
            NightModeBrightness = brightness;
        }

        /// <summary>
        /// The property name differs from its key IsBatteryLowKey, which is also separate from
        /// IsBatteryLowKey's unused-looking sibling IsBlinkingKey; the key is what is stored.
        /// </summary>
        public bool IsBatteryLowNotificationEnabled
        {
            get { return (bool)Get(IsBatteryLowKey, false); }
            set
            {
                Set(IsBatteryLowKey, value);
                _currentSettings[IsBatteryLowKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public bool IsNotificationAppsEnabled
        {
            get { return (bool)Get(IsNotificationAppsEnabledKey, false); }
            set
            {
                Set(IsNotificationAppsEnabledKey, value);
                _currentSettings[IsNotificationAppsEnabledKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string LaunchOnConnectApplicationId
        {
            // Uses as instead of a cast, so a stored value that is not a string reads as null.
            get { return Get(LaunchOnConnectApplicationIdKey, string.Empty) as string; }
            set
            {
                Set(LaunchOnConnectApplicationIdKey, value);
                _currentSettings[LaunchOnConnectApplicationIdKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public string LaunchOnConnectApplicationName
        {
            get { return Get(LaunchOnConnectApplicationNameKey, string.Empty) as string; }
            set
            {
                Set(LaunchOnConnectApplicationNameKey, value);
                _currentSettings[LaunchOnConnectApplicationNameKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        public bool ShowToastOnBatteryLow
        {
            get { return (bool)Get(ShowToastOnBatteryLowKey, false); }
            set
            {
                Set(ShowToastOnBatteryLowKey, value);
                _currentSettings[ShowToastOnBatteryLowKey] = value;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

        /// <summary>
        /// Stored as ticks in a long. DateTime.MinValue.Ticks is 0, so the getter returns
        /// DateTime.MinValue when nothing is stored, and the DateTime it rebuilds has Unspecified
        /// kind.
        /// </summary>
        public DateTime BatteryLowLevelWarned
        {
            get
            {
                return new DateTime((long)Get(BatteryLowLevelWarnedKey, DateTime.MinValue.Ticks));
            }
            set { Set(BatteryLowLevelWarnedKey, value.Ticks); }
        }

        public List<ApplicationItemSetting> ApplicationGridItems
        {
            get
            {
                // Without a fallback this is null when nothing is stored or the stored value is
                // not a string, and the getter then returns null.
                string value = Get(ApplicationGridItemsKey) as string;

                if (value == null)
                {
                    return null;
                }

                // Stored JSON that deserializes to null, such as the text "null", yields an empty
                // list instead.
                var applicationItems = JsonConvert.DeserializeObject<List<ApplicationItemSetting>>(value) ??
                                   new List<ApplicationItemSetting>();

                return applicationItems;
            }

            set
            {
                // A null list serializes to the text "null", which the getter then turns into an
                // empty list.
                string json =
                    JsonConvert.SerializeObject(value);
                Set(ApplicationGridItemsKey, json);
                // The mirror holds the JSON text, so the comparison with the default is a string
                // comparison of serialized lists.
                _currentSettings[ApplicationGridItemsKey] = json;
                IsUsingDefaultSettings = isUsingDefaultSettings();
            }
        }

    }
}
