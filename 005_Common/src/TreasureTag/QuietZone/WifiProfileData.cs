/*
 * Represents one Wi-Fi network as a bindable quiet zone list item. Name and Ssid are plain
 * notifying fields, while IsConnected, IsActive and IsEnabled read or write persisted settings on
 * every access. Setting IsEnabled stores the flag under the SSID and keeps the saved list in
 * WifiQuietZoneListsSettings in step. When a name is added to that list, the Wi-Fi background
 * trigger is registered after a delay, and it is unregistered when the list becomes empty.
 * SignalStrength is looked up live from the system connection profiles by matching Name.
 */
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Networking.Connectivity;

namespace Common.TreasureTag.QuietZone
{
    public class WifiProfileData : global::Utils.NotifyPropertyChanged
    {
        #region Enum
        public enum WifiQuietZoneStateValue
        {
            None,
            ConnectedUnsaved,
            Saved,
            Enabled,
            Active
        }
        #endregion

        #region fields
        private string _name;
        private string _ssid;
        private bool _isSelected;

        #endregion

        #region public Properties

        /// <summary>
        /// Builds a new QuietZoneSettings on each read, so the result follows the stored connected
        /// SSID rather than a cached value.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                var qzSettings = new QuietZoneSettings();
                var connectedSsid = qzSettings.ConnectedWifiSsid;
                return (connectedSsid == Ssid);
            }
        }

        /// <summary>
        /// Computed from stored settings with no change event of its own, which is why the
        /// IsEnabled and IsSelected setters raise "IsActive" to refresh bindings.
        /// </summary>
        public bool IsActive
        {
            get
            {
                var qzSettings = new QuietZoneSettings();
                if (Ssid == qzSettings.ActiveWifiQuietZoneSsid)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsEnabled
        {
            get 
            {
                var settings = new WifiQuietZoneSettings(Ssid);
                return settings.IsEnabled;
            }
            set
            {
                var settings = new WifiQuietZoneSettings(Ssid);
                // Returning early when the stored flag already matches avoids redundant
                // notifications and list edits.
                if (settings.IsEnabled == value)
                {
                    return;
                }

                settings.IsEnabled = value;
                OnPropertyChanged("IsEnabled");
                OnPropertyChanged("CheckBoxColor");
                OnPropertyChanged("IsActive");

                // The saved list is keyed by Name, whereas the enable flag above is stored under
                // Ssid.
                var ssidList = WifiQuietZoneListsSettings.Instance.GetSavedSsidList();
                if (value)
                {
                    // add 'fake' connection for saving list
                    if(!ssidList.Contains(Name))
                    {
                        ssidList.Add(Name);

                        // from official Microsoft doc
                        //   when using the wlan-based trigger, settings changes may result in conditions that 
                        //   may have the background task execute later than you expected, or potentially not at all
                        //   if the radios were turned off during the operation.Operations may succeed NOT on the first run. 
                        // So the registration is delayed.

                        Execute.OnUiThread(async () =>
                        {
                            await Task.Delay(500); // delay 0.5 s
                            await WifiHelper.RegisterWiFiTask();
                        });        
                    }
                }
                else
                {
                    // Remove does nothing if Name is absent. The trigger is unregistered only when
                    // this leaves the list empty, for example when the only saved network is
                    // disabled.
                    ssidList.Remove(Name);
                    if(ssidList.Count == 0)
                    {
                        // unregister wifi trigger if list is empty
                        WifiHelper.UnregisterWiFiTrigger();
                    }
                }

                // The list is written back on both branches; the delayed registration above awaits
                // 500 ms first, so it starts after this save.
                WifiQuietZoneListsSettings.Instance.SetSavedSsidList(ssidList);
            }

        }

        public int SignalStrength
        {
            get
            {
                // Returns the bars of the first profile whose ProfileName equals Name; a null bar
                // count or no matching profile gives 0.
                var listConnProfile = NetworkInformation.GetConnectionProfiles();
                foreach (var conn in listConnProfile)
                {
                    if(conn.ProfileName == Name)
                    {
                        return conn.GetSignalBars() ?? 0;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns ARGB hex strings: an opaque colour when selected and a fully transparent one
        /// otherwise.
        /// </summary>
        public string CheckBoxColor
        {
            get 
            {
                if (IsSelected)
                {
                    return "#FFEF6950";
                }

                return "#00000000";
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Ssid
        {
            get { return _ssid; }
            set
            {
                if (_ssid == value)
                {
                    return;
                }

                _ssid = value;
                OnPropertyChanged("Ssid");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    OnPropertyChanged("CheckBoxColor");
                    OnPropertyChanged("IsActive");
                }
            }
        }

        #endregion

        /// <summary>
        /// Public wrapper that lets code outside the class raise change notifications, for example
        /// after the underlying settings change.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }

}
