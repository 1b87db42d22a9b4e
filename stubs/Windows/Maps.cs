// Stand-in for the platform's Windows.Services.Maps reverse geocoding: the map service is a file of known places
// under the phone root, maps/addresses.txt, one place a line: "latitude longitude|street|town" (decimal degrees,
// invariant culture; lines starting with '#' are skipped). A query answers the place nearest to the point if it lies
// within 200 meters, and no location otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Devices.Geolocation;
using Windows.Foundation;

namespace Windows.Services.Maps
{
    /// <summary>
    /// Only Success exists here, and every query returns it, even with no places file or no match,
    /// which gives an empty list; the platform can also report errors such as a network failure.
    /// MapAddress likewise carries only Street and Town, without the platform's street number,
    /// region, country or postcode.
    /// </summary>
    public enum MapLocationFinderStatus
    {
        Success = 0,
    }

    public sealed class MapAddress
    {
        internal MapAddress(string street, string town)
        {
            Street = street;
            Town = town;
        }

        public string Street { get; }

        public string Town { get; }
    }

    public sealed class MapLocation
    {
        internal MapLocation(MapAddress address)
        {
            Address = address;
        }

        public MapAddress Address { get; }
    }

    public sealed class MapLocationFinderResult
    {
        internal MapLocationFinderResult(MapLocationFinderStatus status, IReadOnlyList<MapLocation> locations)
        {
            Status = status;
            Locations = locations;
        }

        public MapLocationFinderStatus Status { get; }

        public IReadOnlyList<MapLocation> Locations { get; }
    }

    public static class MapLocationFinder
    {
        /// <summary>How far from the queried point a known place may lie and still be its address.</summary>
        private const double ReachMeters = 200;

        internal static string AddressesFile => Path.Combine(PhoneRoot.Path, "maps", "addresses.txt");

        public static IAsyncOperation<MapLocationFinderResult> FindLocationsAtAsync(Geopoint queryPoint)
        {
            return AsyncOperation<MapLocationFinderResult>.Run(() =>
            {
                var query = queryPoint.Position;
                MapAddress nearest = null;
                var nearestMeters = double.MaxValue;
                if (File.Exists(AddressesFile))
                {
                    foreach (var line in File.ReadAllLines(AddressesFile))
                    {
                        if (line.TrimStart().StartsWith("#", StringComparison.Ordinal)) continue;
                        var fields = line.Split('|');
                        var point = fields[0].Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (fields.Length < 3 || point.Length < 2
                            || !double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                            || !double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                        {
                            continue;
                        }
                        var meters = Meters(query.Latitude, query.Longitude, latitude, longitude);
                        if (meters <= ReachMeters && meters < nearestMeters)
                        {
                            nearestMeters = meters;
                            nearest = new MapAddress(fields[1].Trim(), fields[2].Trim());
                        }
                    }
                }
                var locations = nearest == null ? new List<MapLocation>() : new List<MapLocation> { new MapLocation(nearest) };
                return Task.FromResult(new MapLocationFinderResult(MapLocationFinderStatus.Success, locations));
            });
        }

        private static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            const double earthRadius = 6371000;
            double rad(double degrees) => degrees * Math.PI / 180;
            var dLat = rad(lat2 - lat1);
            var dLon = rad(lon2 - lon1);
            var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
