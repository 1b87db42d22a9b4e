/*
 * Turns geographic positions into address text on one background loop. GetAddress checks the
 * location-usage setting, marks the position's hash code as "inprogress" in the shared cache and
 * queues the position with its callback. The static constructor starts a task that calls DoFetch
 * over and over while the queue is not completed. DoFetch takes one queued item, reverse-geocodes
 * it with MapLocationFinder, stores the text over the "inprogress" marker and runs the callback on
 * the UI thread. Lookups run one at a time, in the order they were queued.
 */
using System.Threading.Tasks;
using Windows.Services.Maps;
using System.Diagnostics;
using System;
using System.Threading;
using Windows.Devices.Geolocation;
using System.Collections.Concurrent;

namespace Common.Utils
{
    public class AddressResolver
    {
        /// <summary>
        /// Pending lookups, each pairing a position with the callback that receives its address
        /// text.
        /// </summary>
        private static BlockingCollection<Tuple<BasicGeoposition, Action<string>>> _queue = new BlockingCollection<Tuple<BasicGeoposition, Action<string>>>();

        /// <summary>
        /// Keyed by BasicGeoposition.GetHashCode, so positions with equal hash codes share one
        /// entry; a value stays "inprogress" until a successful lookup replaces it.
        /// </summary>
        public static readonly ConcurrentDictionary<int, string> AddressCache = new ConcurrentDictionary<int, string>();

        static AddressResolver()
        {
            // Exceptions from a fetch, including timeouts, are traced and swallowed here so that
            // one failed lookup does not end the loop.
            Task.Run(async () => 
            {
                while (!_queue.IsCompleted)
                {
                    try
                    {
                        await DoFetch();
                    }
                    catch (Exception ex)
                    {
                        Tracer.Trace("Address lookup failed: " + ex.Message);
                    }
                }
            });
        }

        public static void GetAddress(BasicGeoposition location, Action<string> updateAddressAction)
        {
            var locationHashCode = location.GetHashCode();
            ApplicationSettings applicationSettings = new ApplicationSettings();
            // With location usage turned off, the callback gets an empty string at once on the
            // caller's thread, and nothing is cached or queued.
            if (!applicationSettings.IsLocationUsageAllowed)
            {
                updateAddressAction(string.Empty);
                return;
            }
            // TryAdd leaves an existing entry unchanged, so an address that was already resolved
            // is kept; the request is still queued and fetched again.
            AddressCache.TryAdd(locationHashCode, "inprogress");
            Tuple<BasicGeoposition, Action<string>> queueMember = new Tuple<BasicGeoposition, Action<string>>(location, updateAddressAction);
            Tracer.Trace(string.Format("For location {0}", locationHashCode));
            _queue.Add(queueMember);
        }

        private static async Task DoFetch()
        {
            Tuple<BasicGeoposition, Action<string>> item;
            // Waits at most five seconds; on an empty queue DoFetch returns without work and the
            // loop checks IsCompleted again.
            if (_queue.TryTake(out item, TimeSpan.FromSeconds(5)))
            {
                var originalLocation = item.Item1;
                var completedAction = item.Item2;
                string dbgMsg = string.Format("Getting address for {0}", originalLocation.GetHashCode());
                Tracer.Trace(dbgMsg);
                // The lookup is cancelled after ten seconds, and the resulting exception reaches
                // the loop's catch block.
                var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(10));

                // Reverse geocode the specified geographic location.
                MapLocationFinderResult result =
                  await MapLocationFinder.FindLocationsAtAsync(new Geopoint(originalLocation)).AsTask(cancel.Token);

                dbgMsg = string.Format("Got result for {0}", originalLocation.GetHashCode());
                Tracer.Trace(dbgMsg);

                // If the query returns results, pass on the street and town
                // of the location.
                if (result != null &&
                  result.Status == MapLocationFinderStatus.Success &&
                  result.Locations != null &&
                  result.Locations.Count > 0 &&
                  result.Locations[0] != null &&
                  result.Locations[0].Address != null)
                {
                    MapAddress addr = result.Locations[0].Address;
                    // Town alone is used unless both parts are present; for example, Street "Main
                    // St" and Town "Springfield" give "Main St, Springfield".
                    string addressText = addr.Town;
                    Tracer.Trace("Got address: " + string.Format("{0}, {1}", addr.Street, addr.Town));
                    if (!string.IsNullOrEmpty(addr.Street) && !string.IsNullOrEmpty(addr.Town))
                    {
                        addressText = string.Format("{0}, {1}", addr.Street, addr.Town);
                    }
                    // This replaces only an "inprogress" value, so an entry already holding an
                    // address keeps it, even though the callback receives the new text.
                    AddressCache.TryUpdate(originalLocation.GetHashCode(), addressText, "inprogress");
                    Execute.OnUiThread(() => completedAction(addressText));
                }
                // For a failed status the callback is never run and the cache entry stays
                // "inprogress".
                if (result != null && result.Status != MapLocationFinderStatus.Success)
                {
                        Tracer.Trace("Cannot find address for: " + originalLocation.GetHashCode());
                }
            }
        }
    }
}
