/*
 * Turns a single configuration string of '|'-separated name=value pairs into folder paths, a
 * service DLL name and a map of known devices. Every property is set inside Parse, since the
 * setters are private.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.Utils
{
    public class ServiceConfiguration
    {
        public string RootFolder { get; private set; }
        public string OemTriggerFolder { get; private set; }
        public string DeviceFolder { get; private set; }
        public string FirmwareFolder { get; private set; }
        public string SvcFolder { get; private set; }
        public string SvcDll { get; private set; }
        public string ApplicationIconFolder { get; private set; }
        public IDictionary<string, string> KnownDevices { get; private set; }

        public static ServiceConfiguration Parse(string serviceConfiguration)
        {
            Tracer.Trace("Parsing serviceconfiguration");
            var entries = serviceConfiguration.Split(new char[] {'|'}, System.StringSplitOptions.RemoveEmptyEntries);
            // Each pair splits on '=' with empty parts dropped, and only the first two parts are
            // kept: "a=b=c" yields key a, value b. A duplicate name throws from ToDictionary, and
            // a pair with no '=' fails on entry[1].
            var parsedEntries = (from item in entries select item.Split(new char[] {'='}, System.StringSplitOptions.RemoveEmptyEntries)).ToDictionary(entry => entry[0], entry => entry[1]);
            // Each of these seven names must be present, or the dictionary indexer throws
            // KeyNotFoundException.
            var result = new ServiceConfiguration
                         {
                             RootFolder = parsedEntries["DhRoot"],
                             OemTriggerFolder = parsedEntries["oemTriggerRoot"],
                             DeviceFolder = parsedEntries["deviceFileRoot"],
                             SvcFolder = parsedEntries["SvcPath"],
                             SvcDll = parsedEntries["SvcDll"],
                             FirmwareFolder = parsedEntries["firmwareRoot"],
                             ApplicationIconFolder = parsedEntries["appIconRoot"],
                             KnownDevices = new Dictionary<string, string>()
                         };
            // Known-device keys drop every "knowndevice" segment and join the rest without
            // separators: "knowndevice_ab_12=X" becomes key "ab12" with value X.
            foreach (var kvp in parsedEntries.Where(k => k.Key.Contains("knowndevice_")))
            {
                var keyParts = kvp.Key.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

                var key = string.Empty;
                foreach (var keyPart in keyParts)
                {
                    if (!keyPart.Equals("knowndevice"))
                    {
                        key += keyPart;
                    }
                }

                var value = kvp.Value;
                result.KnownDevices.Add(key, value);
            }
            Tracer.Trace("done");
            return result;
        }
    }
}
