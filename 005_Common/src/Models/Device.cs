/*
 * Base model for an accessory, built from a dictionary of string properties such as state, class
 * of device, name, address, disconnect time and location. The constructor parses the address
 * first, because the per-address settings it then binds supply the nickname and default-settings
 * flag used later. It also builds a LastSeenInformation from the time and location fields. Most
 * UI-facing values are computed on read from connection state, accessory id and settings, with
 * change notifications raised by hand. UpdateProperties refreshes the instance from a newer
 * snapshot and may start a background location lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Common.Utils;
using Common.Converters;
using Windows.Devices.Geolocation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Common.Models
{
    public class Device : BaseDevice
    {
        /// <summary>
        /// One converter is shared by all instances and is used only to map the "state" text to a
        /// device state.
        /// </summary>
        private static readonly BluetoothConnectionStateConverter StateConverter = new BluetoothConnectionStateConverter();
        private string _changedProperty = string.Empty;

        /// <summary>
        /// used to notify renames, because there can be device subscribed to
        /// device events and it's not guaranteed that the device information is
        /// reuesteed often enough
        /// </summary>
        public static event EventHandler<ulong> DeviceRenamed;

        public Device(IDictionary<string, string> properties)
        {
            
            _properties = properties;
            // State text is converted with a fixed "en-us" culture; without a "state" key
            // DeviceState keeps its default.
            if (properties.ContainsKey("state"))
                DeviceState =

                    (BtConnectionManager.BluetoothDeviceState)StateConverter.Convert(properties["state"],
                        typeof(BtConnectionManager.BluetoothConnectionState), null, "en-us");

            if (properties.ContainsKey("cod"))
                DeviceClass = ClassOfDevice.Parse(properties["cod"]);

            if (properties.ContainsKey("name"))
                Name = properties["name"];
            
            // Addresses come either as a decimal number or in colon-separated form; text without
            // ':' goes through Convert.ToUInt64 in base 10, e.g. "123456" becomes 123456, and
            // non-numeric text throws out of the constructor.
            if (properties.ContainsKey("btaddress"))
            {
                if (properties["btaddress"].IndexOf(':') == -1)
                {
                    BluetoothAddress = Convert.ToUInt64(properties["btaddress"], 10);
                }
                else
                {
                    BluetoothAddress = properties["btaddress"].ToUlongFromBtAddress();
                }
            }

            // This must follow the address parsing because settings are looked up by
            // BluetoothAddress; with no "btaddress" key the lookup uses whatever address the
            // object already holds.
            Settings = SettingsFactory.ForDevice(BluetoothAddress);

            // Lets ConfigureBubbleText refresh when the default-settings flag changes in the
            // settings store.
            Settings.PropertyChanged += OnSettingsPropertyChanged;

            // The object is created before parsing because ParseLastSeenInformation writes into
            // it; the name is taken after Settings is bound, since DisplayName reads the nickname
            // from there.
            LastSeenInformation = new LastSeenInformation();
            ParseLastSeenInformation(properties);
            
            LastSeenInformation.IsConnected = IsConnected;
            LastSeenInformation.DeviceState = DeviceState;
            LastSeenInformation.Name = DisplayName;
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UsingDefaultSettings")
            {
                OnPropertyChanged("ConfigureBubbleText");
            }
        }

        /// <summary>
        /// Parses the last seen information from the device information
        /// </summary>
        /// <param name="properties">The properties of the device.</param>
        private void ParseLastSeenInformation(IDictionary<string, string> properties)
        {
            // Holds the key/value pairs from the "location" property; the later blocks read from
            // it, so a failed location parse leaves it empty or partial.
            Dictionary<string, string> location = new Dictionary<string, string>();

            // disconnect time
            try
            {
                // Each of the four blocks has its own try, so a failure in one still lets the
                // others run.
                if (properties.ContainsKey("disconnecttime"))
                {
                    //07/09/2012 10:09:28
                    string[] formats = { "dd/MM/yyyy HH:mm:ss" };
                    // The format is day first, then month, then 24-hour time; text that does not
                    // match exactly is left unset because TryParseExact does not throw, and a
                    // parsed value is stored without time-zone conversion.
                    CultureInfo provider = new CultureInfo("en-US");
                    string value = properties["disconnecttime"];
                    DateTime result;
                    var isDateGood = DateTime.TryParseExact(value, formats, provider, DateTimeStyles.None, out result);
                    if (isDateGood)
                    {
                        LastSeenInformation.DisconnectTimeStampUtc = result;
                    }
                }
            }
            catch
            {
                Tracer.Trace("Cannot find disconnecttime", TRACE_ZONE.EXCEPTION);
            }

            // location
            try
            {
                if (properties.ContainsKey("location"))
                {
                    string locationData = properties["location"];
                    if (locationData != null && !String.IsNullOrEmpty(properties["location"]))
                    {
                        // Location text is a "###"-separated list of key=value pairs, e.g.
                        // "lat=1.5###long=2.5" gives lat 1.5 and long 2.5; empty segments are
                        // dropped.
                        string[] results = properties["location"].Split(
                            new string[] { "###" }, StringSplitOptions.RemoveEmptyEntries);
                        if (results != null)
                        {
                            foreach (string itemKeyValuePair in results)
                            {
                                string[] keyValue = itemKeyValuePair.Split(new string[] { "=" },
                                                                            StringSplitOptions.RemoveEmptyEntries);

                                // Pairs that do not split into exactly two parts are skipped, e.g.
                                // "lat=" or "a=b=c". A repeated key makes Dictionary.Add throw,
                                // which the catch logs, keeping only the pairs added before it.
                                if (keyValue.Length == 2)
                                {
                                    location.Add(keyValue[0], keyValue[1]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace("location data missing from event. Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
            }

            // latitude, longitude
            try
            {
                // Coordinates are set only when both lat and long are present.
                if (location.ContainsKey("lat") && location.ContainsKey("long"))
                {
                    string latitude = location["lat"];
                    double latValue = latitude.ToDoubleValue();

                    string longitude = location["long"];
                    double longValue = longitude.ToDoubleValue();

                    LastSeenInformation.Location = new BasicGeoposition()
                    {
                        Latitude = latValue,
                        Longitude = longValue
                    };
                }
            }
            catch
            {
                Tracer.Trace("Location not found", TRACE_ZONE.EXCEPTION);
            }

            // time
            try
            {
                // The location's own time uses the same day-first format and goes to
                // LocationTimeStampUtc.
                if (location.ContainsKey("time"))
                {
                    string[] formats = { "dd/MM/yyyy HH:mm:ss" };
                    CultureInfo provider = new CultureInfo("en-US");
                    string value = location["time"];
                    DateTime result;
                    var isDateGood = DateTime.TryParseExact(value, formats, provider, DateTimeStyles.None, out result);
                    if (isDateGood)
                    {
                        LastSeenInformation.LocationTimeStampUtc = result;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Exception. Last seen date not found. {0}", ex));
            }
        }

        public string DisplayName
        {
            get
            {
                // A null or empty nickname falls back to the Bluetooth name, so setting
                // DisplayName to empty brings the Name display back.
                if (!String.IsNullOrEmpty(NickName))
                {
                    return NickName;
                }

                return this.Name;
            }

            set
            {
                NickName = value;
                OnPropertyChanged("DisplayName");
            }
        }
        //For automation tests
        public string AutomationId_ForDisplayName
        {
            get
            {
                return "The Display Name is :" + this.DisplayName;
            }
        }
        public string AutomationId_NameTextBox
        {
            get
            {
                return "NameTextBox:" + this.DisplayName;
            }
        }
      

        public string NickName
        {
            get
            {
                return Settings.NickName;
            }

            set
            {
                // The comparison is made before the write so the rename event fires only for a
                // real change; the notifications are raised either way.
                bool isSet = Settings.NickName != value;
                Settings.NickName = value;

                if (isSet)
                {
                    Tracer.Trace(string.Format("NickName changed: '{0}'", value));
                    // DeviceRenamed is static, so subscribers hear renames from every instance and
                    // get the renamed device's BluetoothAddress as the argument.
                    if (DeviceRenamed != null)
                        DeviceRenamed(this, this.BluetoothAddress);
                }

                OnPropertyChanged("DisplayName");
                OnPropertyChanged("NickName");
            }
        }

        //For automation tests
        public string AutomationId_ForNickName
        {
            get
            {
                return "The Nick Name is :" +this.NickName;
            }
        }

        /// <summary>
        /// Per-address settings bound once in the constructor; BluetoothDevice hides this with its
        /// own lookup.
        /// </summary>
        public Common.Utils.AccessorySettings Settings { get; private set; }

        /// <summary>
        /// states if the device state has been confirmed by direct request,
        /// updates via network can fake an incorrect default state and can not
        /// be trusted
        /// </summary>
        private bool _isFreshConnectionConfirmed;

        /// <summary>
        /// Holds the dictionary the device was built from by reference, as passed in.
        /// </summary>
        private IDictionary<string, string> _properties = null;

        private LastSeenInformation _lastSeenInformation;

        /// <summary>
        /// Device properties
        /// </summary>
        public IDictionary<string, string> Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                _properties = value;
                OnPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// Last seen information of the bluetooth device.
        /// </summary>
        public LastSeenInformation LastSeenInformation
        {
            get
            {
                return _lastSeenInformation;
            }
            set
            {
                _lastSeenInformation = value;
                OnPropertyChanged("LastSeenInformation");
                OnPropertyChanged("LastSeenInfoText");
                OnPropertyChanged("IsLastSeenInformationAvailable");
            }
        }

        /// <summary>
        /// Gets whether last time seen information is available.
        /// </summary>
        public bool IsLastSeenInformationAvailable
        {
            get
            {
                // True only when a last-seen object exists and its Geopoint is non-null.
                if (_lastSeenInformation != null && _lastSeenInformation.Geopoint != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Changed Property
        /// </summary>
        public string ChangedProperty
        {
            get
            {
                return _changedProperty;
            }

            set
            {
                // Null writes are ignored, and since the field starts as an empty string this
                // getter never returns null.
                if (value != null)
                {
                    _changedProperty = value;
                }
            }
        }

        /// <summary>
        /// True if the device has been disconnected and reconnected since the
        /// app started
        /// </summary>
        public bool IsFreshConnectionConfirmed
        {
            get { return _isFreshConnectionConfirmed; }
            set { _isFreshConnectionConfirmed = value; }
        }

        /// <summary>
        /// Update properties with the other param device's values
        /// </summary>
        /// <param name="other">The other device</param>
        public virtual void UpdateProperties(Device other)
        {
            // Connection state is copied first because the background lookup below branches on
            // this instance's IsConnected.
            DeviceState = other.DeviceState;
            IsConnected = other.IsConnected;
            LastSeenInformation.IsConnected = other.IsConnected;

            // Location is refreshed only after first-time use. The lookup runs on the thread pool
            // and finishes after this method returns, so the time stamps and notifications below
            // can be applied before the new position, and no notification is raised when it lands.
            if (!FirstTimeUse.IsFirstTimeApplicationUse())
            {
                Task.Run(async () =>
                {
                    LocationQueryResult locationResult = await Helper.GetCurrentLocation();
                    // Without location permission the position becomes a default BasicGeoposition
                    // with latitude and longitude 0. When connected, a fresh fix replaces it only
                    // if one came back; when disconnected, the other snapshot's position is taken.
                    if (locationResult.IsUnauthorizedAccess)
                    {
                        this.LastSeenInformation.Location = new BasicGeoposition();
                    }
                    else if (IsConnected)
                    {
                        if (locationResult.Location != null)
                        {
                            this.LastSeenInformation.Location = new BasicGeoposition()
                            {
                                Latitude = locationResult.Location.Coordinate.Point.Position.Latitude,
                                Longitude = locationResult.Location.Coordinate.Point.Position.Longitude
                            };
                        }
                    }
                    else
                    {
                        this.LastSeenInformation.Location = other.LastSeenInformation.Location;
                    }
                });
            }

            this.LastSeenInformation.LocationTimeStampUtc = other.LastSeenInformation.LocationTimeStampUtc;
            this.LastSeenInformation.DisconnectTimeStampUtc = other.LastSeenInformation.DisconnectTimeStampUtc;
            this.LastSeenInformation.DeviceState = other.DeviceState;
            
            // The find texts read connection and last-seen state, and IsMuted may be overridden,
            // so all three are raised again after the copy.
            OnPropertyChanged("FindBubbleText");
            OnPropertyChanged("FindBubbleSubText");
            OnPropertyChanged("IsMuted");

        }

        /// <summary>
        /// A new brush is built from the matching color property on every read; the other brushes
        /// below do the same.
        /// </summary>
        public virtual Brush BubbleBrush
        {
            get
            {
                return new SolidColorBrush(this.BubbleColor);
            }
        }

        public virtual Color BubbleColor
        {
            get
            {
                // The "AccessoryGrey" key must exist in the application resources and hold a
                // SolidColorBrush for this cast to work.
                SolidColorBrush brushColour = (SolidColorBrush)Application.Current.Resources["AccessoryGrey"];
                return brushColour.Color;
            }
        }

        public virtual Brush AccentBrush
        {
            get
            {
                // Connected devices use a fixed hex color and disconnected ones the system accent,
                // while TileColor does the reverse, using the accent when connected and grey when
                // not.
                Color brushColour = IsConnected ? Helper.HexToColor("#99FFFFFF") : (Color)Application.Current.Resources["SystemColorControlAccentColor"];
                return new SolidColorBrush(brushColour);
            }
        }

        public virtual Brush TileBrush
        {
            get
            {
                return new SolidColorBrush(this.TileColor);
            }
        }

        public virtual Color TileColor
        {
            get
            {
                if (IsConnected)
                {
                    // returning accent color only to support the app preview background
                    return (Color)Application.Current.Resources["SystemColorControlAccentColor"];
                }
                else
                {
                    SolidColorBrush brushColour = (SolidColorBrush)Application.Current.Resources["AccessoryGrey"];
                    return brushColour.Color;
                }
            }
        }

        public virtual ValueCardType ValueCardType
        {
            get
            {
                return ValueCardType.Customize;
            }
        }

        /// <summary>
        /// The Device BG Overlay to be Displayed
        /// </summary>
        public virtual BitmapImage OverlayImage
        {
            // Base devices have no overlay: the getter returns null and the setter discards its
            // value, so a subclass must override both to support one.
            get
            {
                return null;
            }

            set
            {
            }
        }

        public virtual string UseBubbleText
        {
            get
            {
                // Text depends first on connection and then on accessory id. Wired ids get wired
                // wording, the Lulu and Pisa ids report whether the phone is charging, and the
                // rest get the music text; when disconnected, wired ids ask to plug in.
                if (IsConnected)
                {
                    if (this.AccessoryId == AccessoryId.WiredAudio)
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleWiredMusicUseText");
                    }
                    else if (this.AccessoryId == AccessoryId.WiredAudioWithMic)
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleWiredMusicCallsUseText");
                    }
                    else if (this.AccessoryId == AccessoryId.Lulu || this.AccessoryId == AccessoryId.Pisa)
                    {
                        if (PhoneBattery.Instance.IsCharging)
                        {
                            return LocalizationManager.GetString("NLNokiaDeviceHubBubblePhoneChargingUseText");
                        }
                        else
                        {
                            return LocalizationManager.GetString("NLNokiaDeviceHubBubbleReadyChargingUseText");
                        }
                    }
                    else
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubBubbleMusicUseText");
                    }
                }
                else
                {
                    if (this.AccessoryId == AccessoryId.WiredAudio || this.AccessoryId == AccessoryId.WiredAudioWithMic)
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubPlugInToConnectText");
                    }
                    else
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedPlugInText");
                    }
                }
            }
        }
        
        public virtual string UseBubbleSubText
        {
            get
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// String value displayed in Blue bubble in the Find UI.
        /// </summary>
        public virtual string FindBubbleText
        {
            get
            {
                // A new ApplicationSettings is created on each read. The address appears only when
                // location use is enabled there and the last-seen address is non-empty; it is put
                // into a "near" text when connected and shown bare when disconnected.
                ApplicationSettings settings = new ApplicationSettings();
                
                if (settings.IsLocationUsageEnabledInService && _lastSeenInformation.Address != null && _lastSeenInformation.Address.Length > 0)
                {
                    if (IsConnected)
                    {
                        return String.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenNearNoTimeText"), _lastSeenInformation.Address);

                    }
                    else
                    {
                        return _lastSeenInformation.Address;
                    }
                }
                else
                {
                    return LocalizationManager.GetString("NLNokiaDeviceHubLocationNotAvailableText"); 
                }
            }
        }

        /// <summary>
        /// String value displayed in blue bubble's text block
        /// </summary>
        public virtual string FindBubbleSubText
        {
            get
            {
                // Only disconnected devices show a last-seen time; connected ones always get an
                // empty string.
                if (!IsConnected && _lastSeenInformation.LastSeenTime != null && _lastSeenInformation.LastSeenTime.Length > 0)
                {
                    return _lastSeenInformation.LastSeenTime;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Lets callers that change last-seen data outside UpdateProperties refresh both find
        /// texts.
        /// </summary>
        public virtual void UpdateFindBubbleTexts()
        {
            OnPropertyChanged("FindBubbleText");
            OnPropertyChanged("FindBubbleSubText");
        }

        public virtual string ConfigureBubbleText
        {
            get
            {
                if (IsConnected)
                {
                    // The connected text shows whether default settings are still in use, which
                    // OnSettingsPropertyChanged keeps current.
                    return (this.Settings.IsUsingDefaultSettings)
                    ? LocalizationManager.GetString("NLNokiaDeviceHubBubbleDefaultSettingsText")
                    : LocalizationManager.GetString("NLNokiaDeviceHubBubbleCustomiseSettingsText");
                }
                else
                {
                    if (this.AccessoryId == AccessoryId.WiredAudio || this.AccessoryId == AccessoryId.WiredAudioWithMic)
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedPlugInText");
                    }
                    else
                    {
                        return LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedConfigureText");
                    }
                }
            }
        }

        /// <summary>
        /// Base devices report no battery image and are never muted; subclasses override these.
        /// </summary>
        public virtual BitmapImage BatteryLevelImage
        {
            get
            {
                return null;
            }
        }

        public virtual Boolean IsMuted
        {
            get
            {
                return false;
            }
        }
    }
}
