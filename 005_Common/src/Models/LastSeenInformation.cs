/*
 * Holds the display state for one device's last-seen card (name, connection flag, timestamps,
 * position and a resolved street address) and raises change notifications for data binding.
 * Setting IsConnected, either timestamp or a non-empty Address rebuilds LastSeenInfoText and
 * LastSeenTime through UpdateStatusText. Reading Address can start a lookup through
 * AddressResolver, keyed by the hash of the stored position, and the result returns through the
 * private Address setter, which notifies bindings to read again. Location and Geopoint pass
 * through ChinaRegion adjustment on every read, while the raw values stay in their fields.
 */
using System;
using Windows.Devices.Geolocation;
using Windows.UI.Xaml;
using Common.Converters;
using Common.Utils;

namespace Common.Models
{
    public class LastSeenInformation : global::Utils.NotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                base.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// A single static converter instance serves every object and the static text builders at
        /// the end of the class.
        /// </summary>
        private static readonly LastSeenTimeConverter LastSeenTimeConverter = new LastSeenTimeConverter();

        private DateTime _disconnectTimeStampUtc = new DateTime(0);
        public DateTime DisconnectTimeStampUtc
        {
            get { 
                // A tick count of zero means no disconnect time has been set, so the getter falls
                // back to the location timestamp instead.
                return (_disconnectTimeStampUtc.Ticks == 0) ? _locationTimeStampUtc: _disconnectTimeStampUtc;
            }
            set 
            { 
                _disconnectTimeStampUtc = value;
                // The status text is rebuilt before the notification, so views bound to both
                // properties see matching values.
                UpdateStatusText();
                base.OnPropertyChanged("DisconnectTimeStampUtc");
            }
        }

        private DateTime _locationTimeStampUtc;
        public DateTime LocationTimeStampUtc
        {
            get { return _locationTimeStampUtc; }
            set
            {
                _locationTimeStampUtc = value;
                UpdateStatusText();
                base.OnPropertyChanged("LocationTimeStampUtc");
                // DisconnectTimeStampUtc is announced too, because its getter returns this value
                // whenever no disconnect time is set.
                base.OnPropertyChanged("DisconnectTimeStampUtc");
            }
        }

        private string _lastSeenInfoText;
        public string LastSeenInfoText
        {
            get
            {
                return _lastSeenInfoText;
            }
            set 
            {
                _lastSeenInfoText = value;
                base.OnPropertyChanged("LastSeenInfoText");
            }
        }

        private BasicGeoposition _location;
        public BasicGeoposition Location
        {
            // The adjustment is applied on each read; _location itself always keeps the raw value
            // that was assigned.
            get { return ChinaRegion.GetAdjustedBasicGeoposition(_location); }
            set
            {
                // Empty location
                if (value.Latitude == 0 && value.Longitude == 0 && value.Altitude == 0)
                {
                    // An all-zero position counts as no position: the shown point and the address
                    // are cleared, but _location keeps its previous value.
                    Geopoint = null; 
                    Address = null;
                    return;
                }
            
                if (value.Latitude != _location.Latitude && value.Longitude != _location.Longitude)
                {
                    _location = value;
                    // The Geopoint setter also announces Address, which lets bindings re-read it
                    // and start address resolution for the new position.
                    Geopoint = new Geopoint(_location);
                }               
            }
        }

        private Geopoint _geopoint;
        public Geopoint Geopoint
        {
            get
            {
                // The public _testNullGeopoint switch forces a null result whatever point is
                // stored.
                if (_testNullGeopoint)
                {
                    return null;
                }
                return ChinaRegion.GetAdjustedGeopoint(_geopoint);
            }
            set
            {
                _geopoint = value;
                base.OnPropertyChanged("Geopoint");
                // Address is announced together with the point because the Address getter resolves
                // from the stored position.
                base.OnPropertyChanged("Address");
            }
        }

        private bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    // Re-running the Location setter with the stored value clears Geopoint and
                    // Address when that value is all zero; with a non-zero value the setter leaves
                    // both unchanged.
                    Location = _location;
                    // The address row is shown only while disconnected and once an address is
                    // known.
                    AddressVisibility = value || string.IsNullOrEmpty(_address) ? Visibility.Collapsed : Visibility.Visible;
                }
                // The status rebuild and the notification run even when the value did not change.
                UpdateStatusText();
                base.OnPropertyChanged("IsConnected");
            }
        }

        private Visibility _addressVisibility = Visibility.Collapsed;
        public Visibility AddressVisibility
        {
            get { return _addressVisibility; }
            set
            {
                if (_addressVisibility != value)
                {
                    _addressVisibility = value;
                    base.OnPropertyChanged("AddressVisibility");
                }
            }
        }

        private string _address;
        public string Address
        {
            get
            {
                // Settings are read on every access, so switching location use off takes effect on
                // the next read and also empties the stored address.
                var settings = new ApplicationSettings();
                if (!settings.IsLocationUsageEnabledInService)
                {
                    Address = string.Empty;
                    return string.Empty;
                }
                // Resolve address only once
                if (string.IsNullOrEmpty(_address))
                {
                    // The cache key is the hash of the raw stored position, not of the adjusted
                    // value that Location returns.
                    var hash = _location.GetHashCode();
                    string cachedAddress;
                    if (AddressResolver.AddressCache.TryGetValue(hash, out cachedAddress))
                    {
                        // The "inprogress" marker means a lookup for this key has already started,
                        // so the getter returns the current value and waits for that result.
                        if (cachedAddress != "inprogress")
                        {
                            Address = cachedAddress;
                        }
                    }
                    else
                    {
                        // The callback assigns through the private setter, which raises Address so
                        // bindings read again and receive the text.
                        AddressResolver.GetAddress(_location, addressText => Address = addressText);
                    }
                }
                return _address;
            }
            private set
            {
                _address = value;
                // An empty value only collapses the address row; it triggers no Address
                // notification and no status rebuild.
                if (!string.IsNullOrEmpty(value))
                {
                    AddressVisibility = IsConnected ? Visibility.Collapsed : Visibility.Visible;
                    UpdateStatusText();
                    base.OnPropertyChanged("Address");
                }
                else
                {
                    AddressVisibility = Visibility.Collapsed;
                }
            }
        }

		private string _lastSeenTime;
		public string LastSeenTime
		{
			get { return _lastSeenTime; }
			set
			{
                _lastSeenTime = value;
                base.OnPropertyChanged("LastSeenTime");
			}
		}

        private void UpdateStatusText()
        {
            // Branch order sets priority: connected, then a known address, then any timestamp,
            // then not available. Reading Address here can itself start a lookup.
            if (IsConnected)
            {
                LastSeenInfoText = LocalizationManager.GetString("NLNokiaDeviceHubConnectedStatusText");
                LastSeenTime = LocalizationManager.GetString("NLNokiaDeviceHubConnectedStatusText");
            }
            else if (!string.IsNullOrEmpty(Address))
            {
                LastSeenInfoText = CreateLastLocationText(DisconnectTimeStampUtc, Address);
                LastSeenTime = (string)LastSeenTimeConverter.Convert(DisconnectTimeStampUtc, typeof(string), null, "todo");
            }
            else if (DisconnectTimeStampUtc.Ticks != 0) 
            {
                LastSeenInfoText = CreateLastTimeText(DisconnectTimeStampUtc);
                LastSeenTime = (string)LastSeenTimeConverter.Convert(DisconnectTimeStampUtc, typeof(string), null, "todo");
            }
            else
            {
                LastSeenInfoText = LocalizationManager.GetString("NLNokiaDeviceHubLocationNotAvailableText");
                LastSeenTime = LocalizationManager.GetString("NLNokiaDeviceHubNotAvailableStatusText");
            }
        }

        private static string CreateLastLocationText(DateTime lastSeen, string address)
        {
            // The address travels as the converter parameter; CreateLastTimeText passes null in
            // that place.
            return string.Format("{0} {1}", LocalizationManager.GetString("NLNokiaDeviceHubLastSeenSubheadingText"),
                LastSeenTimeConverter.Convert(lastSeen, typeof(string), address, "todo"));
        }

        private static string CreateLastTimeText(DateTime lastSeen)
        {
            return string.Format("{0} {1}", LocalizationManager.GetString("NLNokiaDeviceHubLastSeenSubheadingText"),
                LastSeenTimeConverter.Convert(lastSeen, typeof(string), null, "todo"));
        }

        /// <summary>
        /// Public switch read by the Geopoint getter to force a null point.
        /// </summary>
        public bool _testNullGeopoint;

        private BtConnectionManager.BluetoothDeviceState _deviceState;
        public BtConnectionManager.BluetoothDeviceState DeviceState
        {
            get { return _deviceState; }
            set
            {
                _deviceState = value;
                base.OnPropertyChanged("DeviceState");
            }
        }
    }
}
