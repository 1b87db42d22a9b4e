/*
 * Keeps the quiet-zone Wi-Fi state in app settings. QuietZoneSettings holds two strings in a named
 * settings store: the SSID currently connected and the SSID whose quiet zone is in effect. It
 * seeds each with an empty string when absent and reads them back as empty rather than throwing.
 * WifiQuietZoneListsSettings is a single shared instance that stores the user's SSID list in local
 * settings as one composite value keyed by position. SetSavedSsidList writes that list whole, and
 * GetSavedSsidList rebuilds it in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utils;
using Windows.Storage;

namespace Common.TreasureTag.QuietZone
{
    /// <summary>
    /// DeviceHub QuietZone settings.
    /// </summary>
    public class QuietZoneSettings : ObservableSettings
    {
        public const string ConnectedWifiSsidKey = "ConnectedWifiSsid";
		public const string ActiveWifiQuietZoneSsidKey = "ActiveWifiQuietZoneSsid";

		/// <summary>
		/// Initializes a new instance of the QuietZoneSettings class.
		/// </summary>
        public QuietZoneSettings() : base("QuietZoneSettings")
        {
            // Seeding both keys on construction means a fresh store reads as empty strings, not as
            // missing values.
            if (!ContainsKey(ConnectedWifiSsidKey))
            {
                Set(ConnectedWifiSsidKey, string.Empty);
            }

			if (!ContainsKey(ActiveWifiQuietZoneSsidKey))
			{
				Set(ActiveWifiQuietZoneSsidKey, string.Empty);
			}
        }

        public string ConnectedWifiSsid
        {
            get
            {
                string ssid = string.Empty;
                try
                {
                    // A null default plus the null check turns a missing key into an empty string.
                    object value = Get(ConnectedWifiSsidKey, null);

                    if (value != null)
                    {
                        // A stored value that is not a string makes this cast throw; the catch
                        // below logs it and the getter returns empty.
                        ssid = (string)value;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace(string.Format("ConnectedWifiSsid get: cannot read setting. Ex:{0}", ex));
                }

                Tracer.Trace(string.Format("ConnectedWifiSsid get: return:{0}", ssid));
                return ssid;
            }
            set
            {
                Tracer.Trace(string.Format("ConnectedWifiSsid set: value:{0}", value));
                Set(ConnectedWifiSsidKey, value);
            }
        }

		/// <summary>
		/// An empty value means no quiet zone is active; a non-empty one is the saved SSID the
		/// phone is connected to.
		/// </summary>
		public string ActiveWifiQuietZoneSsid
		{
			get
			{
				string ssid = string.Empty;
				try
				{
					object value = Get(ActiveWifiQuietZoneSsidKey, null);

					if (value != null)
					{
						ssid = (string)value;
					}
				}
				catch (Exception ex)
				{
					Tracer.Trace(string.Format("ActiveWifiQuietZoneSsid get: cannot read setting. Ex:{0}", ex));
				}

				Tracer.Trace(string.Format("ActiveWifiQuietZoneSsid get: return:{0}", ssid));
				return ssid; 
			}
			set
			{
				Tracer.Trace(string.Format("ActiveWifiQuietZoneSsid set: value:{0}", value));
				Set(ActiveWifiQuietZoneSsidKey, value);
			}
		}
    }

    /// <summary>
    /// List of SSIDs the user has added for quiet zone mode on their phone.
    /// </summary>   
    public class WifiQuietZoneListsSettings   
    {        
        /// <summary>
        /// The constructor is private, so Instance is the only object; it creates the named
        /// container when it does not yet exist.
        /// </summary>
        private WifiQuietZoneListsSettings()
        {
            if (!Settings.Containers.ContainsKey(SettingsContainerName))
            {
                Settings.CreateContainer(SettingsContainerName, ApplicationDataCreateDisposition.Always);
            }
        }

        public static WifiQuietZoneListsSettings Instance
        {
            get { return _instance; }
        }

        public List<string> GetSavedSsidList()
        {
            Tracer.Trace();
            List<string> ssidList = new List<string>();

            try
            {
                // The composite is also kept in the static field, which each read and each write
                // replaces.
                _ssidListComposite = (ApplicationDataCompositeValue)Settings.Values[SsidListValueName];
                if (_ssidListComposite != null)
                {
                    int count = _ssidListComposite.Count;
                    if (count > 0)
                    {
                        // Keys are read as "0" up to count minus one, matching how
                        // SetSavedSsidList writes them, so a stored list of A and B comes back as
                        // A then B. If a read fails, the items read before it are still returned.
                        for (int i = 0; i < count; i++)
                        {
                            ssidList.Add((string)_ssidListComposite[i.ToString()]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Ex:{0}", ex));
            }

            Tracer.Trace(string.Format("return list with {0} items", ssidList.Count));
            return ssidList;
        }

        public void SetSavedSsidList(List<string> list)
        {
            Tracer.Trace(string.Format("item count {0}", list.Count));              
            // A new composite replaces the old one, so saving a shorter list leaves no stale
            // entries. An empty list stores an empty composite, which reads back as an empty list.
            _ssidListComposite = new ApplicationDataCompositeValue();
            
            if (_ssidListComposite != null)
            {
                int i = 0;
                foreach (string ssid in list)
                {   
                    _ssidListComposite[i.ToString()] = ssid;
                    i++;
                }   
                Settings.Values[SsidListValueName] = _ssidListComposite;
            }
            else
            {
                Settings.Values[SsidListValueName] = null;
            }
        }   

        private const string SettingsContainerName = "TreasureTagWifiQuietZoneListsSettings";
        private const string SsidListValueName = "SsidList";

        private static readonly ApplicationDataContainer Settings = ApplicationData.Current.LocalSettings;
        private static readonly WifiQuietZoneListsSettings _instance = new WifiQuietZoneListsSettings();
        private static ApplicationDataCompositeValue _ssidListComposite = new ApplicationDataCompositeValue();
    }  
}
