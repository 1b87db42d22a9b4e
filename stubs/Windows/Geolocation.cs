// Stand-in for the platform's Windows.Devices.Geolocation: the phone's position is the file location.txt at the
// phone root, holding "latitude longitude" (decimal degrees, invariant culture, separated by spaces or a comma).
// No file: the phone's location service is off (Disabled; a query is refused). An empty or unreadable file: the
// service is on but has no fix (NoData; a query waits for one until its timeout). A Geolocator with handlers on
// StatusChanged or PositionChanged watches the file and raises them when it changes, as the phone's GPS would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Foundation;

namespace Windows.Devices.Geolocation
{
    public enum PositionStatus
    {
        Ready = 0,
        Initializing = 1,
        NoData = 2,
        Disabled = 3,
        NotInitialized = 4,
    }

    public enum PositionAccuracy
    {
        Default = 0,
        High = 1,
    }

    public enum AltitudeReferenceSystem
    {
        Unspecified = 0,
    }

    public struct BasicGeoposition
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
    }

    public sealed class Geopoint
    {
        /// <summary>The platform's default spatial reference: WGS 84.</summary>
        private const uint Wgs84 = 4326;

        public Geopoint(BasicGeoposition position)
            : this(position, AltitudeReferenceSystem.Unspecified, Wgs84)
        {
        }

        public Geopoint(BasicGeoposition position, AltitudeReferenceSystem altitudeReferenceSystem, uint spatialReferenceId)
        {
            Position = position;
            AltitudeReferenceSystem = altitudeReferenceSystem;
            SpatialReferenceId = spatialReferenceId;
        }

        public BasicGeoposition Position { get; }

        public AltitudeReferenceSystem AltitudeReferenceSystem { get; }

        public uint SpatialReferenceId { get; }
    }

    public sealed class GeoboundingBox
    {
        public GeoboundingBox(BasicGeoposition northwestCorner, BasicGeoposition southeastCorner)
        {
            NorthwestCorner = northwestCorner;
            SoutheastCorner = southeastCorner;
        }

        public BasicGeoposition NorthwestCorner { get; }

        public BasicGeoposition SoutheastCorner { get; }

        /// <summary>The smallest box holding all the positions; null when there are none.</summary>
        public static GeoboundingBox TryCompute(IEnumerable<BasicGeoposition> positions)
        {
            var list = positions?.ToList() ?? new List<BasicGeoposition>();
            if (list.Count == 0) return null;
            return new GeoboundingBox(
                new BasicGeoposition { Latitude = list.Max(p => p.Latitude), Longitude = list.Min(p => p.Longitude), Altitude = list.Max(p => p.Altitude) },
                new BasicGeoposition { Latitude = list.Min(p => p.Latitude), Longitude = list.Max(p => p.Longitude), Altitude = list.Min(p => p.Altitude) });
        }
    }

    public sealed class Geocoordinate
    {
        internal Geocoordinate(BasicGeoposition position)
        {
            Point = new Geopoint(position);
        }

        public double Latitude => Point.Position.Latitude;

        public double Longitude => Point.Position.Longitude;

        public Geopoint Point { get; }
    }

    public sealed class Geoposition
    {
        internal Geoposition(BasicGeoposition position)
        {
            Coordinate = new Geocoordinate(position);
        }

        public Geocoordinate Coordinate { get; }
    }

    public sealed class StatusChangedEventArgs
    {
        internal StatusChangedEventArgs(PositionStatus status)
        {
            Status = status;
        }

        public PositionStatus Status { get; }
    }

    public sealed class PositionChangedEventArgs
    {
        internal PositionChangedEventArgs(Geoposition position)
        {
            Position = position;
        }

        public Geoposition Position { get; }
    }

    public sealed class Geolocator
    {
        private readonly object _lock = new object();
        private TypedEventHandler<Geolocator, StatusChangedEventArgs> _statusChanged;
        private TypedEventHandler<Geolocator, PositionChangedEventArgs> _positionChanged;
        private FileWatch _watcher;
        private Timer _settle;
        private bool _used;
        private PositionStatus _reportedStatus = PositionStatus.NotInitialized;
        private BasicGeoposition? _reportedPosition;

        public PositionAccuracy DesiredAccuracy { get; set; }

        public uint? DesiredAccuracyInMeters { get; set; }

        /// <summary>Milliseconds between reports; the file is watched, so a change is reported when it happens.</summary>
        public uint ReportInterval { get; set; }

        /// <summary>Meters the position must move before PositionChanged is raised again.</summary>
        public double MovementThreshold { get; set; }

        /// <summary>Disabled while the service is off; NotInitialized until this locator is first used; then Ready or NoData.</summary>
        public PositionStatus LocationStatus
        {
            get
            {
                var status = ReadFix(out _);
                if (status == PositionStatus.Disabled) return status;
                lock (_lock) return _used ? status : PositionStatus.NotInitialized;
            }
        }

        /// <summary>The current fix. Refused (UnauthorizedAccessException) while the service is off; without a fix it waits
        /// for one until the timeout.</summary>
        public IAsyncOperation<Geoposition> GetGeopositionAsync(TimeSpan maximumAge, TimeSpan timeout)
        {
            lock (_lock) _used = true;
            return AsyncOperation<Geoposition>.Run(async () =>
            {
                var deadline = DateTime.UtcNow + timeout;
                while (true)
                {
                    var status = ReadFix(out var position);
                    if (status == PositionStatus.Disabled) throw new UnauthorizedAccessException("Access is denied. The location service is turned off.");
                    if (status == PositionStatus.Ready) return new Geoposition(position);
                    if (DateTime.UtcNow >= deadline) throw new TimeoutException("This operation returned because the timeout period expired.");
                    await Task.Delay(TimeSpan.FromMilliseconds(Math.Min(200, Math.Max(1, (deadline - DateTime.UtcNow).TotalMilliseconds))));
                }
            });
        }

        public event TypedEventHandler<Geolocator, StatusChangedEventArgs> StatusChanged
        {
            add { lock (_lock) _statusChanged += value; StartTracking(); }
            remove { lock (_lock) _statusChanged -= value; StopTrackingIfUnused(); }
        }

        public event TypedEventHandler<Geolocator, PositionChangedEventArgs> PositionChanged
        {
            add { lock (_lock) _positionChanged += value; StartTracking(); }
            remove { lock (_lock) _positionChanged -= value; StopTrackingIfUnused(); }
        }

        internal static string LocationFile => Path.Combine(PhoneRoot.Path, "location.txt");

        /// <summary>Reads location.txt: Disabled when missing, NoData when it holds no valid position, else Ready.</summary>
        internal static PositionStatus ReadFix(out BasicGeoposition position)
        {
            position = default;
            string text;
            try
            {
                if (!File.Exists(LocationFile)) return PositionStatus.Disabled;
                text = File.ReadAllText(LocationFile);
            }
            catch (FileNotFoundException)
            {
                return PositionStatus.Disabled;
            }
            catch (IOException)
            {
                return PositionStatus.NoData;
            }
            var parts = text.Split(new[] { ' ', '\t', ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2
                || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                || latitude < -90 || latitude > 90 || longitude < -180 || longitude > 180)
            {
                return PositionStatus.NoData;
            }
            position = new BasicGeoposition { Latitude = latitude, Longitude = longitude };
            return PositionStatus.Ready;
        }

        private void StartTracking()
        {
            lock (_lock)
            {
                _used = true;
                if (_watcher != null) return;
                _settle = new Timer(_ => Report());
                _watcher = new FileWatch(Path.Combine(PhoneRoot.Folder(), "location.txt"), () => _settle?.Change(100, Timeout.Infinite));
            }
            // Tracking starts: the service reports Initializing, then what it finds.
            Task.Run(() =>
            {
                if (ReadFix(out _) != PositionStatus.Disabled) Raise(PositionStatus.Initializing);
                Report();
            });
        }

        private void StopTrackingIfUnused()
        {
            lock (_lock)
            {
                if (_statusChanged != null || _positionChanged != null || _watcher == null) return;
                _watcher.Dispose();
                _watcher = null;
                _settle.Dispose();
                _settle = null;
                _reportedPosition = null;
                _reportedStatus = PositionStatus.NotInitialized;
            }
        }

        /// <summary>Raises StatusChanged when the status differs from the last one reported, and PositionChanged
        /// for a first fix or one at least MovementThreshold meters from the last reported.</summary>
        private void Report()
        {
            var status = ReadFix(out var position);
            bool moved = false;
            lock (_lock)
            {
                if (_watcher == null) return;
                if (status == PositionStatus.Ready)
                {
                    moved = _reportedPosition == null || Meters(_reportedPosition.Value, position) >= MovementThreshold;
                    if (moved) _reportedPosition = position;
                }
            }
            Raise(status);
            if (moved) _positionChanged?.Invoke(this, new PositionChangedEventArgs(new Geoposition(position)));
        }

        private void Raise(PositionStatus status)
        {
            lock (_lock)
            {
                if (status == _reportedStatus) return;
                _reportedStatus = status;
            }
            _statusChanged?.Invoke(this, new StatusChangedEventArgs(status));
        }

        private static double Meters(BasicGeoposition a, BasicGeoposition b)
        {
            const double earthRadius = 6371000;
            double rad(double degrees) => degrees * Math.PI / 180;
            var dLat = rad(b.Latitude - a.Latitude);
            var dLon = rad(b.Longitude - a.Longitude);
            var h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(rad(a.Latitude)) * Math.Cos(rad(b.Latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * earthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
