// Stand-in for the phone's other native components, in the namespaces the parts name:
// - Microsoft.Phone.AccessoryManager.AbstractionLayer.AccessoryManager: the phone's notification-access broker,
//   folder accessorymanager: registration.txt (this app's registry id, written on first registration),
//   consent.txt ("yes" once the user has let the app read notifications; no file: no consent), apps.txt (the
//   phone's apps that notify, one a line: "id|name"), icons/<id>.png (an app's icon).
// - SoReLib.Discovery and SoReLib.Streaming, the firmware repository client: the repository is the folder
//   firmware-repository/<hardware model>/<package revision>/<files> under the phone root, never a network address.
// - SecureRouter.SRouter, the China map-datum shift: WGS-84 to GCJ-02.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Microsoft.Phone.AccessoryManager.AbstractionLayer
{
    public sealed class AppNotificationInfo
    {
        public AppNotificationInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; set; }

        public string Name { get; }
    }

    public static class AccessoryManager
    {
        private static readonly object Lock = new object();

        private static string Folder => Path.Combine(PhoneRoot.Path, "accessorymanager");

        /// <summary>Registers this app as an accessory app; the registry id is made once and kept.</summary>
        public static string RegisterAccessoryApp()
        {
            lock (Lock)
            {
                var file = Path.Combine(PhoneRoot.Folder("accessorymanager"), "registration.txt");
                if (File.Exists(file))
                {
                    var kept = File.ReadAllText(file).Trim();
                    if (kept.Length > 0) return kept;
                }
                var id = Guid.NewGuid().ToString("B");
                File.WriteAllText(file, id);
                return id;
            }
        }

        /// <summary>Whether the user has let the app read the phone's notifications (consent.txt "yes").</summary>
        public static bool GetUserConsent()
        {
            var file = Path.Combine(Folder, "consent.txt");
            if (!File.Exists(file)) return false;
            var text = File.ReadAllText(file).Trim().ToLowerInvariant();
            return text == "yes" || text == "true" || text == "1" || text == "granted";
        }

        /// <summary>The phone's apps that notify, by id (apps.txt, "id|name" a line).</summary>
        public static IReadOnlyDictionary<string, AppNotificationInfo> GetApps()
        {
            var apps = new Dictionary<string, AppNotificationInfo>();
            var file = Path.Combine(Folder, "apps.txt");
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var fields = line.Split('|');
                    if (fields.Length < 2 || fields[0].Trim().Length == 0) continue;
                    var id = fields[0].Trim();
                    apps[id] = new AppNotificationInfo(id, fields[1].Trim());
                }
            }
            return apps;
        }

        /// <summary>An app's icon (icons/&lt;id&gt;.png, or icons/&lt;id&gt;); FileNotFoundException when it has none.</summary>
        public static IAsyncOperation<IRandomAccessStream> GetAppIcon(string appId)
        {
            return AsyncOperation<IRandomAccessStream>.Run(() =>
            {
                var icons = Path.Combine(Folder, "icons");
                var file = new[] { Path.Combine(icons, appId + ".png"), Path.Combine(icons, appId) }.FirstOrDefault(File.Exists);
                if (file == null) throw new FileNotFoundException("The app has no icon.", appId);
                return Task.FromResult<IRandomAccessStream>(new RandomAccessStream(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)));
            });
        }
    }
}

namespace SoReLib.Discovery
{
    public sealed class DiscoveryQueryParameters
    {
        public string ManufacturerName { get; set; }

        public string ManufacturerProductLine { get; set; }

        public string PackageType { get; set; }

        public string PackageClass { get; set; }

        public string ManufacturerHardwareModel { get; set; }
    }

    public sealed class DiscoveryParameters
    {
        public DiscoveryQueryParameters Query { get; set; }
    }

    public sealed class SoftwareFile
    {
        internal SoftwareFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public sealed class SoftwarePackage
    {
        internal SoftwarePackage(string id, string packageRevision, IList<SoftwareFile> files)
        {
            Id = id;
            PackageRevision = packageRevision;
            Files = files;
        }

        /// <summary>"&lt;hardware model&gt;/&lt;revision&gt;": the package's folder in the repository.</summary>
        public string Id { get; }

        public string PackageRevision { get; }

        public IList<SoftwareFile> Files { get; }
    }

    public sealed class SoftwarePackages
    {
        internal SoftwarePackages(IList<SoftwarePackage> softwarePackageList)
        {
            SoftwarePackageList = softwarePackageList;
        }

        public IList<SoftwarePackage> SoftwarePackageList { get; }
    }

    public sealed class DiscoveryResult
    {
        internal DiscoveryResult(HttpStatusCode statusCode, SoftwarePackages result)
        {
            StatusCode = statusCode;
            Result = result;
        }

        public HttpStatusCode StatusCode { get; }

        public SoftwarePackages Result { get; }
    }

    /// <summary>Finds the packages of a hardware model in the repository folder, newest revision first.</summary>
    public sealed class Discoverer
    {
        internal static string Repository => Path.Combine(PhoneRoot.Path, "firmware-repository");

        /// <summary>Kept; the repository is the folder on this machine whatever the address.</summary>
        public string SoftwareRepositoryAlternativeBaseUrl { get; set; }

        public string SoftwareRepositoryUserAgent { get; set; }

        public Task<DiscoveryResult> DiscoverAsync(DiscoveryParameters parameters)
        {
            return Task.Run(() =>
            {
                var model = parameters?.Query?.ManufacturerHardwareModel;
                var packages = new List<SoftwarePackage>();
                var folder = string.IsNullOrEmpty(model) ? null : Path.Combine(Repository, model);
                if (folder != null && Directory.Exists(folder))
                {
                    foreach (var revisionFolder in Directory.GetDirectories(folder))
                    {
                        var revision = Path.GetFileName(revisionFolder);
                        var files = Directory.GetFiles(revisionFolder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal)
                            .Select(f => new SoftwareFile(f)).ToList();
                        packages.Add(new SoftwarePackage(model + "/" + revision, revision, files));
                    }
                }
                packages.Sort((a, b) => CompareRevisions(b.PackageRevision, a.PackageRevision));
                return new DiscoveryResult(HttpStatusCode.OK, new SoftwarePackages(packages));
            });
        }

        private static int CompareRevisions(string a, string b)
        {
            if (Version.TryParse(a, out var va) && Version.TryParse(b, out var vb)) return va.CompareTo(vb);
            return string.CompareOrdinal(a, b);
        }
    }
}

namespace SoReLib.Streaming
{
    public sealed class DownloadProgressInfo
    {
    }

    public sealed class DownloadProgress<T> : Progress<T>
    {
        public DownloadProgress(Action<T> handler) : base(handler)
        {
        }
    }

    /// <summary>Where a download goes: a file of that name in the app's local folder.</summary>
    public sealed class StorageStreamer : IDisposable
    {
        internal Stream Target { get; private set; }

        public void Initialize(string fileName)
        {
            Target?.Dispose();
            Target = new FileStream(Path.Combine(ApplicationData.Current.LocalFolder.Path, fileName), FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public void Dispose()
        {
            Target?.Dispose();
            Target = null;
        }
    }

    /// <summary>Copies a package's file from the repository folder into a StorageStreamer.</summary>
    public sealed class Downloader
    {
        /// <summary>Kept; the repository is the folder on this machine whatever the address.</summary>
        public string SoftwareRepositoryAlternativeBaseUrl { get; set; }

        public string SoftwareRepositoryUserAgent { get; set; }

        public event EventHandler DownloadReady;

        public async Task GetFileAsync(string packageId, string fileName, StorageStreamer streamer, CancellationToken cancellationToken, DownloadProgress<DownloadProgressInfo> progress)
        {
            var source = Path.Combine(Discovery.Discoverer.Repository, packageId, fileName);
            if (!File.Exists(source)) throw new FileNotFoundException("The repository has no such file.", packageId + "/" + fileName);
            if (streamer?.Target == null) throw new InvalidOperationException("The streamer is not initialized.");
            using (var input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await input.CopyToAsync(streamer.Target, 81920, cancellationToken);
            }
            await streamer.Target.FlushAsync(cancellationToken);
            DownloadReady?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace SecureRouter
{
    /// <summary>A position given back by SRouter.adjustPos.</summary>
#pragma warning disable CS8981 // the component's own lower-case name
    public sealed class geopt
    {
        private double _latitude;
        private double _longitude;

        public double getLat() => _latitude;

        public double getLon() => _longitude;

        internal void Set(double latitude, double longitude)
        {
            _latitude = latitude;
            _longitude = longitude;
        }
    }
#pragma warning restore CS8981

    /// <summary>The map-datum shift that maps in China require: a WGS-84 position to GCJ-02.</summary>
    public sealed class SRouter
    {
        private const int InvalidArgument = unchecked((int)0x80070057);
        private const double SemiMajorAxis = 6378245.0;
        private const double Eccentricity2 = 0.00669342162296594323;

        /// <summary>Writes the shifted latitude and longitude into result; 0 on success.</summary>
        public int adjustPos(double latitude, double longitude, double altitude, int mode, geopt result)
        {
            if (result == null || double.IsNaN(latitude) || double.IsNaN(longitude) || Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180) return InvalidArgument;
            var dLat = ShiftLatitude(longitude - 105.0, latitude - 35.0);
            var dLon = ShiftLongitude(longitude - 105.0, latitude - 35.0);
            var radLat = latitude / 180.0 * Math.PI;
            var magic = Math.Sin(radLat);
            magic = 1 - Eccentricity2 * magic * magic;
            var sqrtMagic = Math.Sqrt(magic);
            dLat = dLat * 180.0 / (SemiMajorAxis * (1 - Eccentricity2) / (magic * sqrtMagic) * Math.PI);
            dLon = dLon * 180.0 / (SemiMajorAxis / sqrtMagic * Math.Cos(radLat) * Math.PI);
            result.Set(latitude + dLat, longitude + dLon);
            return 0;
        }

        private static double ShiftLatitude(double x, double y)
        {
            var value = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            value += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            value += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            value += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320.0 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return value;
        }

        private static double ShiftLongitude(double x, double y)
        {
            var value = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            value += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            value += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            value += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return value;
        }
    }
}
