/*
 * Tracks Bluetooth LE reconnects per device in local app settings and extracts a device's address
 * from its id. IsReconnectLoop and ResetReconnectLoopState share one container per address, named
 * with that address. Its "timestamps" value holds UTC tick counts joined by underscores in
 * ascending order. IsReconnectLoop records each call there, and ResetReconnectLoopState trims that
 * history back to its newest entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;




namespace Common.Utils
{
	public class BleUtils
	{
        public static bool IsReconnectLoop(ulong address)
        {
            var vault = Windows.Storage.ApplicationData.Current.LocalSettings;
            // The container is created if absent, so the first call for an address starts with an
            // empty history.
            var container = vault.CreateContainer(String.Format("reconnect_monitor_{0}", address), Windows.Storage.ApplicationDataCreateDisposition.Always);
            var timestamps = new List<Int64>();
            if (container.Values.ContainsKey("timestamps"))
            {
                try
                {
                    var rawvalues = ((String)container.Values["timestamps"]).Split('_');
                    foreach (var rv in rawvalues)
                    {
                        Int64 v;
                        // Pieces that don't parse as numbers are dropped rather than failing the
                        // check.
                        if (Int64.TryParse(rv, out v))
                        {
                            timestamps.Add(v);
                        }
                    }
                }
                catch (Exception ex) { }
            }
            
            //filter old values
            var now = DateTime.UtcNow;
            var threshold = now - TimeSpan.FromSeconds(30);
            // Only events from the last 30 seconds count toward a loop.
            timestamps = timestamps.Where(t => t >= threshold.Ticks).ToList();

            var isLoop = false;

            Common.Utils.Tracer.Trace(String.Format("amount of previous disconnection attempts is {0} ", timestamps.Count));
            // Two recent events, or one less than 2 seconds ago, mark a loop. One stored event 1
            // second old returns true, while one 5 seconds old returns false and leaves two
            // entries stored.
            if (timestamps.Count >= 2)
            {
                isLoop = true;
            }
            else if (timestamps.Count == 1)
            {
                var last = timestamps[0];
                var lastDT = new TimeSpan(now.Ticks - last);
                Common.Utils.Tracer.Trace(String.Format("delay from last event is {0} ", lastDT));
                if (lastDT < TimeSpan.FromSeconds(2))
                {
                    isLoop = true;
                }
            }

            if ( isLoop )
            {
                // On a loop the history is cleared, so only the current time is saved and counting
                // starts again.
                timestamps.Clear();
            }

            timestamps.Add(now.Ticks);
            timestamps.Sort();

            var val = String.Join("_", timestamps.ToArray());
            container.Values["timestamps"] = val;

            return isLoop;
        }
        
        public static void ResetReconnectLoopState( ulong address )
        {
            Common.Utils.Tracer.Trace(String.Format("reset Reconnect loop state"));
            var vault = Windows.Storage.ApplicationData.Current.LocalSettings;
            var container = vault.CreateContainer(String.Format("reconnect_monitor_{0}", address), Windows.Storage.ApplicationDataCreateDisposition.Always);
            string[] rawvalues = null;
            if (container.Values.ContainsKey("timestamps"))
            {
                try
                {
                    rawvalues = ((String)container.Values["timestamps"]).Split('_');
                }
                catch (Exception ex) { }
            }

            //remain the last element.
            if (rawvalues != null && rawvalues.Length > 1)
            {
                var lastvalue = rawvalues[rawvalues.Length - 1];
                container.Values["timestamps"] = lastvalue;
            }
        }

        public static UInt64 DeviceIdToBluetoothAddress(string deviceId)
        {
            if (String.IsNullOrEmpty(deviceId))
            {
                return 0;
            }

            UInt64 address = 0;
            // An id such as "x#Dev_00aa#y" yields the part "Dev_00aa", which splits into exactly
            // two pieces, and "00aa" is converted with ToUlongFromBtAddress. A missing Dev_ part
            // or any other piece count returns 0.
            var parts = deviceId.Split(new String[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            var str = parts.FirstOrDefault(i => i.StartsWith("Dev_", StringComparison.InvariantCultureIgnoreCase));
            if (str == null)
            {
                return address;
            }
            parts = str.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                var hexValue = parts[1];
                address = hexValue.ToUlongFromBtAddress();
            }

            return address;
        }
	}

}
