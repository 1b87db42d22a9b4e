/*
 * Builds NFC accessory models from tag URIs, persists each one as a text record in the service's
 * device folder and deletes that record on unpair. CreateFromUri parses the query into a property
 * dictionary and hands it to the constructor. CreateDeviceFile writes name, serial, location and
 * address. StartLocationUpdate fetches a position in the background and then writes the record
 * again. GetDeviceFilename is shared by the write and the removal, so both reach the same path
 * keyed by SerialNumber.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Common.Utils;

using DeviceHub.ServiceWrapper;

namespace Common.Models
{
	public class NfcDevice : Device
    {
        #region Properties

        public string SerialNumber { get; set; }

        #endregion

        #region Constructors

        public NfcDevice(IDictionary<string, string> properties)
            : base(properties)
        {
            // When the key is absent, SerialNumber stays null and the file name ends in a bare
            // "nfc_".
            if (properties.ContainsKey("nfcserialnumber"))
                SerialNumber = properties["nfcserialnumber"];

            // Every NFC device starts as Paired, whatever the properties say.
            DeviceState = BtConnectionManager.BluetoothDeviceState.Paired;
        }

        #endregion

        /// <summary>
        /// Unpair the device from DH.
        /// </summary>
        public override void Unpair()
        {
            // The record is deleted before the base unpair runs, and the write result is not
            // inspected.
            CFileAccess.RemoveFile(GetDeviceFilename());

			// Use UI thread for updating UI objects
			Execute.OnUiThread(async () =>
			{
				// The base unpair runs on the UI thread because it touches UI-bound objects.
				base.Unpair();
			});
		}

        /// <summary>
        /// Use bubble text can differ by device.
        /// </summary>
        public override string UseBubbleText
        {
            get
            {
                // The bubble text depends on whether the phone is charging, not on the accessory.
                return PhoneBattery.Instance.IsCharging
                    ? LocalizationManager.GetString("NLNokiaDeviceHubBubblePhoneChargingUseText")
                    : LocalizationManager.GetString("NLNokiaDeviceHubBubbleReadyChargingUseText");
            }
        }

        #region NFC specific methods
        /// <summary>
        /// Creates an NFC device from the product and serial number given in the uri query.
        /// </summary>
        public static NfcDevice CreateFromUri(Uri uri)
        {
            // e.g. nfc://?p=<product>;sn=<serial>
            const string q_prefix = "?";

            string prod = string.Empty;
            string sn = string.Empty;

            // trim query prefix
            string s = uri.Query.TrimStart(q_prefix.ToCharArray());

            // split query into Key Value pairs
            string[] kvs = s.Split(';');

            foreach (string kv in kvs)
            {
                // A pair with no '=' is skipped; an extra '=' drops everything after the second
                // part.
                string[] s_bt = kv.Split('=');
                if (s_bt.Length < 2)
                    continue;

                string k = s_bt[0];
                string v = s_bt[1];

                // Keys are matched case-sensitively; unknown keys are ignored.
                switch (k)
                {
                    case "p":
                        prod = v;
                        break;

                    case "sn":
                        sn = v;
                        break;
                }
            }

            // validate query
            if (!string.IsNullOrEmpty(prod) && !string.IsNullOrEmpty(sn))
            {
                // The tag is rejected when the serial is not a base-10 number that fits in 64
                // bits.
                ulong serial;
                if (!ulong.TryParse(sn, out serial))
                    return null;

                // The address is the re-serialized number, so an sn of "007" stores
                // nfcserialnumber "007" but btaddress "7".
                var newProperties = new Dictionary<string, string>
                {
                    {"name", ConvertAccessoryName(prod)},
                    {"nfcserialnumber", sn},
					{"btaddress", serial.ToString()}
                };

                return new NfcDevice(newProperties);
            }
            
            return null;
        }

        public FileOperationResult CreateDeviceFile()
        {
            string rawLocation = GetLocation();
            // Each field is written as "key|value" followed by a newline, in a fixed order.
            string configurationString = string.Format("eventname|nfc{0}name|{1}{0}nfcserialnumber|{2}{0}location|{3}{0}btaddress|{4}{0}", Environment.NewLine, Name, SerialNumber, rawLocation, BluetoothAddress);

            // Create file
            FileOperationResult operationResult = CFileAccess.WriteFile(GetDeviceFilename(), configurationString);
            return operationResult;
        }

        private string GetDeviceFilename()
        {
            // Parse file name
            ServiceConfiguration config = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            // The folder string is concatenated directly, so DeviceFolder must already end with a
            // separator.
            string fileName = string.Format("{0}nfc_{1}", config.DeviceFolder, SerialNumber);
            return fileName;
        }

        private string GetLocation()
        {
            // "XXXX" is kept in the record whenever no last-seen information is available.
            string latitude = "XXXX";
            string longitude = "XXXX";
            DateTime currentTime = DateTime.UtcNow;
            // The invariant culture keeps "/" and ":" as separators on any device locale.
            string dateTime = currentTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            if (IsLastSeenInformationAvailable)
            {
                latitude = LastSeenInformation.Geopoint.Position.Latitude.ToString(CultureInfo.InvariantCulture);
                longitude = LastSeenInformation.Geopoint.Position.Longitude.ToString(CultureInfo.InvariantCulture);
            }

            string formattedLocation = string.Format("lat={0}###long={1}###time={2}", latitude, longitude, dateTime);
            return formattedLocation;
        }

        public void StartLocationUpdate()
        {
            // Runs off the calling thread; failures inside the task are not observed by the
            // caller.
            Task.Run(async () =>
                {
                    LocationQueryResult result = await Helper.GetCurrentLocation();

                    // Without authorization or a position, nothing is updated and the record is
                    // not rewritten.
                    if (!result.IsUnauthorizedAccess && result.Location != null)
                    {
                        this.LastSeenInformation.Location = new Windows.Devices.Geolocation.BasicGeoposition() { Latitude = result.Location.Coordinate.Point.Position.Latitude, Longitude = result.Location.Coordinate.Point.Position.Longitude };
                        // The record is written again after the location change; its result is
                        // discarded.
                        CreateDeviceFile();
                    }
                });
        }

        private static string ConvertAccessoryName(string accessoryName)
        {
            // Only these exact lowercase names are mapped; any other name passes through
            // unchanged.
            if (accessoryName == "dt910")
            {
                return "DT-910";
            }
            if (accessoryName == "cr200")
            {
                return "CR-200";
            }

            return accessoryName;
        }

        #endregion
    }
}
