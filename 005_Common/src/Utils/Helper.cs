/*
 * Static helpers shared across the app: toast argument parsing, a location lookup with a short
 * cache, consent reporting, background task registration, install or update detection, Bluetooth
 * control, colours and page navigation. The static constructor creates one Bluetooth connection
 * manager, and the connect, disconnect and inquiry helpers all use it. GetCurrentLocation keeps
 * its last result and timestamp in static fields, and later calls within the cache window reuse
 * them. When the location consent changes, UpdateLocationUsageToService raises
 * LocationConsentChanged and records the new state in the settings object it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Background;
using Windows.Devices.Geolocation;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI;
using Common;
using Common.Models;
using System.Threading.Tasks;

namespace Common.Utils
{
    public class Helper
    {
        public const string OemFolder = @"c:\Data\SharedData\OEM\Public\" + @"Nokia\";
        public const string LogFileFolder = @"c:\Data\SharedData\OEM\Public\";
        public const string AppSubFolder = @"DeviceHub\";

        /// <summary>
        /// Written out rather than built from OemFolder, but it gives the same prefix followed by
        /// AppSubFolder.
        /// </summary>
        public const string AppFolder = @"c:\Data\SharedData\OEM\Public\" + @"Nokia\" + AppSubFolder;
        public const string OemTriggerFolder = AppFolder + "OemTriggers" + @"\";

        public const string ApplicationSettings = "ApplicationSettings";
        private static readonly BtConnectionManager.BtConnectionManager _btConnectionManager;

        
        /// <summary>
        /// Created on first read of IsBluetoothOn and reused after that.
        /// </summary>
        private static Common.Models.BluetoothRadioState _radioState;

        public static readonly string TestLaunchRestartPageProtocolName = "devicehubtestlaunchrestartpage";

        /// <summary>
        /// Runs before any static member is used, so the shared manager exists first and
        /// IsBackgroundTask starts as true until a caller changes it.
        /// </summary>
        static Helper()
        {
            _btConnectionManager = new BtConnectionManager.BtConnectionManager();
            IsBackgroundTask = true;
        }

        /// <summary>
        /// Validates the characters first, then strips any leading '{' and trailing '}' and splits
        /// on ',' and '='. For example, "{a=1,b=2}" gives (true, {a:1, b:2}). For "a=1,b", parsing
        /// stops at "b", success becomes false, and the dictionary keeps a=1. "a=1=2" or an empty
        /// token from a trailing comma also fails, because the split does not give exactly two
        /// parts. A repeated key makes Dictionary.Add throw.
        /// </summary>
        public static Tuple<bool, Dictionary<string, string>> ParseToastArguments(string arguments)
        {
            Tracer.Trace("Starting argument parsing.");

            bool success = true;
            Dictionary<string, string> toastAgumentKeyValues = new Dictionary<string, string>();
            if (ContainsOnlyAllowedToastArgumentCharacters(arguments))
            {
                string modifiedArgumentString = arguments.TrimStart(new char[] { '{' });
                modifiedArgumentString = modifiedArgumentString.TrimEnd(new char[] { '}' });

                string[] argumentTokens = modifiedArgumentString.Split(new char[] { ',' });
                foreach (string argumentToken in argumentTokens)
                {
                    string[] keyValue = argumentToken.Split(new char[] { '=' });
                    if (keyValue.Length == 2)
                    {
                        toastAgumentKeyValues.Add(keyValue[0], keyValue[1]);
                    }
                    else
                    {
                        success = false;
                        Tracer.Trace("Key value data corrupt, stopping parsing.");
                        break;
                    }
                }
            }
            else
            {
                Tracer.Trace("Invalid toast arguments.");
            }
            return new Tuple<bool, Dictionary<string, string>>(success, toastAgumentKeyValues);
        }

        /// <summary>
        /// Returns false for null, empty or whitespace-only input. Otherwise it stops at the first
        /// character that is neither a letter, a digit, nor in
        /// AppDefinitions.AllowedToastArgumentSpecialCharacters.
        /// </summary>
        public static bool ContainsOnlyAllowedToastArgumentCharacters(string arguments)
        {
            bool validArgumentString = true;
            if (!string.IsNullOrWhiteSpace(arguments))
            {
                foreach (char c in arguments)
                {
                    if (!(char.IsLetterOrDigit(c) || AppDefinitions.AllowedToastArgumentSpecialCharacters.Contains(c)))
                    {
                        Tracer.Trace("Invalid character found: " + c);
                        validArgumentString = false;
                        break;
                    }
                }
            }
            else
            {
                Tracer.Trace("Provided argument string is null.");
                validArgumentString = false;
            }
            return validArgumentString;
        }

        public static void RemovePageFromBackStack(Windows.UI.Xaml.Controls.Page page)
        {
            // The matches are copied with ToList first, because removing from BackStack while
            // enumerating it would change the collection mid-loop. Every entry of this page's type
            // is removed, not only the latest.
            var entriesToRemove = page.Frame.BackStack.Where(s => s.SourcePageType == page.GetType()).ToList();

            foreach (var entry in entriesToRemove)
            {
                page.Frame.BackStack.Remove(entry);
            }
        }
        public static bool IsBackgroundTask { get; set; }

        public static event EventHandler<bool> LocationConsentChanged;

        /// <summary>
        /// Used together with result as a 15-second cache for GetCurrentLocation. Failures and
        /// denials set it too.
        /// </summary>
        private static DateTime locationLastUpdate = DateTime.MinValue;
        private static LocationQueryResult result = new LocationQueryResult();

        /// <summary>
        /// Checks run in this order: the app setting, then the system location setting, then the
        /// cache, then a real query. Because the denial branches also stamp locationLastUpdate, a
        /// call made within 15 s of a denial returns the cached denied result even if consent was
        /// granted in between. For example, a query at 10:00:00 is reused at 10:00:10, and a new
        /// query runs at 10:00:20.
        /// </summary>
        public static async Task<LocationQueryResult> GetCurrentLocation()
        {
            Tracer.Trace(">>>", TRACE_ZONE.LOCATION);

            var applicationSettings = new ApplicationSettings();
            if (applicationSettings.IsLocationUsageAllowed == false)
            {
                Tracer.Trace("<<<User has not granted access to use location using the application setting", TRACE_ZONE.LOCATION);
                locationLastUpdate = DateTime.UtcNow; // Set to utc now so that after a timeout there's no wasted query
                result = new LocationQueryResult() { IsUnauthorizedAccess = true };
                return result;
            }

            var geoLocator = new Geolocator() { DesiredAccuracyInMeters = 50 /* Less accurate makes the query start faster */};

            if (geoLocator.LocationStatus == PositionStatus.Disabled)
            {
                Tracer.Trace("<<<User has not granted access to use location using the system setting", TRACE_ZONE.LOCATION);
                locationLastUpdate = DateTime.UtcNow; // Set to utc now so that after a timeout there's no wasted query
                result = new LocationQueryResult() { IsUnauthorizedAccess = true };
                return result;
            }

            if (locationLastUpdate > DateTime.UtcNow.AddSeconds(-15))
            {
                Tracer.Trace("Returning cached location", TRACE_ZONE.LOCATION);
                return result;
            }

            Geoposition position = null;
            try
            {
                Tracer.Trace("Acquiring location", TRACE_ZONE.LOCATION);
                // Accepts a fix up to 5 minutes old and waits at most 10 seconds for one.
                position = await geoLocator.GetGeopositionAsync(TimeSpan.FromMinutes(5), TimeSpan.FromSeconds(10));
                result = new LocationQueryResult() { Location = position };

                var coordinates = new BasicGeoposition
                {
                    Latitude = position.Coordinate.Latitude,
                    Longitude = position.Coordinate.Longitude
                };

                LastKnown.Location = new Geopoint(coordinates);
                UpdateLocationUsageToService(applicationSettings, true);
            }
            catch (UnauthorizedAccessException e)
            {
                // The service is told that location usage is off only when the exception message
                // contains this marker. Any other access failure still yields an unauthorized
                // result.
                if (e.Message.Contains("ID_CAP_LOCATION"))
                {
                    UpdateLocationUsageToService(applicationSettings, false);
                }

                result = new LocationQueryResult() { IsUnauthorizedAccess = true };
                // The last known location falls back to latitude 0, longitude 0.
                LastKnown.Location = new Geopoint(new BasicGeoposition { Latitude = 0, Longitude = 0 });
            }
            catch (Exception e)
            {
                Tracer.Trace(e.StackTrace, TRACE_ZONE.EXCEPTION);
                Tracer.Trace("Can't fetch current location", TRACE_ZONE.EXCEPTION);
                // On any other failure, both Location and IsUnauthorizedAccess are left unset
                // (null and false).
                result = new LocationQueryResult() { Location = null };
            }

            locationLastUpdate = DateTime.UtcNow;
            Tracer.Trace("<<<", TRACE_ZONE.LOCATION);
            return result;
        }

        /// <summary>
        /// Does nothing when the service state already matches. The handler is copied to a local
        /// before the null check, so an unsubscribe between the check and the call cannot null it
        /// out. The stored flag changes only when a handler was invoked, so with no subscribers the
        /// same change is tried again on the next call.
        /// </summary>
        public static void UpdateLocationUsageToService(ApplicationSettings applicationSettings, bool locationUsageEnabled)
        {
            if (applicationSettings.IsLocationUsageEnabledInService != locationUsageEnabled)
            {
                var del = LocationConsentChanged;
                if (del != null)
                {
                    del(null, locationUsageEnabled);
                    // As service is not dependent to future incoming requests, update setting here
                    applicationSettings.IsLocationUsageEnabledInService = locationUsageEnabled;
                }
            }
        }

        public static async Task<BackgroundTaskRegistration> RegisterBackgroundTask(string taskEntryPoint, string taskName, IBackgroundTrigger trigger, IBackgroundCondition condition)
        {
            // request uses background tasks or not
            var access = await BackgroundExecutionManager.RequestAccessAsync();
            // A task already registered under this name is returned as it is, and the new trigger
            // and condition are not applied to it.
            var taskRegistered = BackgroundTaskRegistration.AllTasks.Where(cur => cur.Value.Name == taskName).FirstOrDefault();
            if (taskRegistered.Value != null)
            {
                return (BackgroundTaskRegistration)taskRegistered.Value;
            }

            var builder = new BackgroundTaskBuilder
                        {
                            Name = taskName,
                            TaskEntryPoint = taskEntryPoint,
                        };

            builder.SetTrigger(trigger);
            if (condition != null)
            {
                builder.AddCondition(condition);
            }

            BackgroundTaskRegistration taskRegistration = null;

            try
            {
                // If registration throws, the error is traced and null is returned, so callers
                // must handle null.
                taskRegistration = builder.Register();
            }
            catch (Exception e)
            {
                Tracer.Trace(string.Format("Failed to register background task {0}, Exception: {1}", taskEntryPoint, e),
                            TRACE_ZONE.EXCEPTION);
                taskRegistration = null;
            }

            return taskRegistration;
        }

        public static object PageReturnValue { get; set; }

        public static void NavigateTo(Type pageType, object parameter)
        {
            // Requires the window content to be a Frame. Otherwise frame is null and Navigate
            // throws.
            var frame = Window.Current.Content as Windows.UI.Xaml.Controls.Frame;
            frame.Navigate(pageType, parameter);
        }

        /// <summary>
        /// Compares "Major.Minor.Build.Revision" of the package with the "AppVersion" local
        /// setting. Nothing stored means FirstTimeInstall, an equal value means NotUpdated, and a
        /// different value is overwritten with the current version and reported as Updated.
        /// </summary>
        public static InstallationStatus GetInstallationStatus()
        {
            string appVersion = String.Format("{0}.{1}.{2}.{3}",
            Windows.ApplicationModel.Package.Current.Id.Version.Major,
            Windows.ApplicationModel.Package.Current.Id.Version.Minor,
            Windows.ApplicationModel.Package.Current.Id.Version.Build,
            Windows.ApplicationModel.Package.Current.Id.Version.Revision);


            string storedVersion = (string)ApplicationData.Current.LocalSettings.Values["AppVersion"];

            if (storedVersion == null)
            {
                return InstallationStatus.FirstTimeInstall;
            }

            Tracer.Trace(String.Format("Stored version:{0}", storedVersion));
            Tracer.Trace(String.Format("Application version:{0}", appVersion));

            if (storedVersion == appVersion)
            {
                return InstallationStatus.NotUpdated;
            }

            // Store new version
            ApplicationData.Current.LocalSettings.Values["AppVersion"] = appVersion;
            return InstallationStatus.Updated;
        }

        public static BtConnectionManager.BtConnectionManager BtConnectionManager
        {
            get
            {
                return _btConnectionManager;
            }
        }

        /// <summary>
        /// Reads ConnectionStatus again on each call. Only the state object is reused.
        /// </summary>
        public static bool IsBluetoothOn
        {
            get
            {
                if (_radioState == null)
                {
                    _radioState = new BluetoothRadioState();
                }
                return (_radioState.ConnectionStatus == BluetoothRadioState.Status.On);
            }
        }

        public static void Disconnect(ulong address)
        {
            Tracer.Trace(">>>");
            // Each of these three helpers casts the shared manager to IBtRadioController and
            // passes the call straight through.
            var rc = (global::BtConnectionManager.IBtRadioController)_btConnectionManager;
            rc.DisconnectDevice(address);
            Tracer.Trace("<<<");
        }
        public static void SetInquiryMode(bool enable)
        {
            Tracer.Trace(">>>");
            var rc = (global::BtConnectionManager.IBtRadioController)_btConnectionManager;
            // true maps to Normal inquiry mode, false to Off.
            rc.SetInquiryMode((enable) ? global::BtConnectionManager.InquiryMode.Normal : global::BtConnectionManager.InquiryMode.Off);
            Tracer.Trace("<<<");
        }
        public static void ConnectDevice(ulong address)
        {
            Tracer.Trace(">>>");
            var rc = (global::BtConnectionManager.IBtRadioController)_btConnectionManager;
            rc.ConnectDevice(address);
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Returns true if the radio is already on or if the enable call does not throw. When it
        /// throws, it shows the failure dialog and returns false.
        /// </summary>
        public static bool EnableBluetooth()
        {
            if (!IsBluetoothOn)
            {
                // User has to press OK to enable bluetooth
                try
                {
                    // Uses a new manager instance here rather than the shared
                    // _btConnectionManager.
                    var rc = (global::BtConnectionManager.IBtRadioController)new global::BtConnectionManager.BtConnectionManager();
                    rc.EnableBluetoothRadio((int)global::BtConnectionManager.BtPowerState.BtPwrStateOn, null, 0);
                }
                catch (Exception e)
                {
                    Tracer.Trace("Enable bluetooth failed. This is known to happen in airplane mode. Ex: "+ e.Message, TRACE_ZONE.EXCEPTION);
                    Common.Gatt.ConnectionDialogs.ShowEnableBluetoothFailedErrorDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expects exactly eight hex digits in AARRGGBB order after removing '#'. For example,
        /// "#FF102030" gives A=255, R=16, G=32, B=48. The six-digit "#102030" gives Colors.Black. A
        /// non-hex digit makes Convert.ToByte throw FormatException.
        /// </summary>
        public static Color HexToColor(string hexString)
        {
            var hex = hexString.Replace("#", "");
            if (hex.Length != 8)
            {
                return Colors.Black;
            }
            var a = Convert.ToByte(hex.Substring(0, 2), 16);
            var r = Convert.ToByte(hex.Substring(2, 2), 16);
            var g = Convert.ToByte(hex.Substring(4, 2), 16);
            var b = Convert.ToByte(hex.Substring(6, 2), 16);

            return Color.FromArgb(a, r, g, b);
        }


#region Windows Paired Devices

        /// <summary>
        /// Each read parses the service configuration again and rescans its device folder. Nothing
        /// is cached.
        /// </summary>
        public static IList<Common.Models.Device> PairedDevices
        {
            get
            {
                // Read and parse mini-config
                ServiceConfiguration config = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
                // Scan service supported devices
                var devices = DeviceParser.Scan(config.DeviceFolder, null);

                return devices;
            }
        }

        /// <summary>
        /// Triggers a full rescan through PairedDevices. Returns null when no device has the given
        /// address.
        /// </summary>
        public static Common.Models.Device GetDevice(ulong bluetoothAddress)
        {
            return PairedDevices.FirstOrDefault(i => i.BluetoothAddress == bluetoothAddress);
        }


#endregion Windows Paired Devices

        public static Windows.UI.Xaml.Media.Brush SystemAccentBrush
        {
            get
            {
                // Builds a new brush from the current accent colour resource on every read.
                Windows.UI.Color backgroundColor = (Windows.UI.Color)((Windows.UI.Xaml.Application.Current.Resources)[@"SystemColorControlAccentColor"]);
                return new Windows.UI.Xaml.Media.SolidColorBrush(backgroundColor);
            }
        }
    }
}
