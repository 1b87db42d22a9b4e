// Stand-in for the platform's Windows.System (Launcher, VirtualKey), Windows.System.Threading (ThreadPoolTimer),
// Windows.System.Profile (only the namespace), Windows.ApplicationModel (Package: the app's own package) and
// Windows.Phone.Management.Deployment (InstallationManager: the phone's installed apps). A launched URI prints
// one line ("launch: <uri>"); the installed apps are the lines "productId|name" of root/service/apps.txt under
// the phone root, the same list the RPCInterface stand-in answers from; the app's package is the running
// program: its version is the program's version and its installed folder the program's output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DeviceHub.Stubs;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.System
{
    public enum VirtualKey
    {
        Enter = 13,
    }

    public static class Launcher
    {
        /// <summary>Hands the URI to the app that handles it: one line on the phone's output; the launch succeeds.</summary>
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));
            PhoneRoot.Print("launch: " + uri.OriginalString);
            return AsyncOperation<bool>.FromResult(true);
        }
    }
}

namespace Windows.System.Threading
{
    public delegate void TimerElapsedHandler(ThreadPoolTimer timer);

    /// <summary>A timer on the thread pool that calls its handler once the delay has passed.</summary>
    public sealed class ThreadPoolTimer
    {
        private static readonly HashSet<ThreadPoolTimer> Running = new HashSet<ThreadPoolTimer>();
        private readonly Timer _timer;

        private ThreadPoolTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            _timer = new Timer(_ =>
            {
                lock (Running) Running.Remove(this);
                _timer.Dispose();
                handler(this);
            }, null, Timeout.Infinite, Timeout.Infinite);
            lock (Running) Running.Add(this);
            _timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        public static ThreadPoolTimer CreateTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            return new ThreadPoolTimer(handler, delay);
        }
    }
}

namespace Windows.System.Profile
{
    /// <summary>Three converters of 005 import this namespace and call nothing in it.</summary>
    public static class AnalyticsInfo
    {
    }
}

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public sealed class PackageId
    {
        internal PackageId(string productId, string name, PackageVersion version)
        {
            ProductId = productId;
            Name = name;
            Version = version;
        }

        public string ProductId { get; }

        public string Name { get; }

        public PackageVersion Version { get; }
    }

    public sealed class Package
    {
        private static readonly Lazy<Package> CurrentPackage = new Lazy<Package>(() =>
        {
            var program = Assembly.GetEntryAssembly()?.GetName();
            var version = program?.Version ?? new Version(0, 0, 0, 0);
            var packageVersion = new PackageVersion
            {
                Major = (ushort)Math.Max(version.Major, 0),
                Minor = (ushort)Math.Max(version.Minor, 0),
                Build = (ushort)Math.Max(version.Build, 0),
                Revision = (ushort)Math.Max(version.Revision, 0),
            };
            return new Package(new PackageId(null, program?.Name, packageVersion), new StorageFolder(AppContext.BaseDirectory));
        });

        internal Package(PackageId id, StorageFolder installedLocation)
        {
            Id = id;
            InstalledLocation = installedLocation;
        }

        /// <summary>The app's own package: the running program, installed in its output folder.</summary>
        public static Package Current => CurrentPackage.Value;

        public PackageId Id { get; }

        public StorageFolder InstalledLocation { get; }
    }
}

namespace Windows.Phone.Management.Deployment
{
    using Windows.ApplicationModel;

    public static class InstallationManager
    {
        /// <summary>The apps installed on the phone: the lines "productId|name" of root/service/apps.txt.</summary>
        public static IEnumerable<Package> FindPackages()
        {
            var file = Path.Combine(PhoneRoot.Path, "service", "apps.txt");
            if (!File.Exists(file)) return new List<Package>();
            return File.ReadAllLines(file)
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split(new[] { '|' }, 2))
                .Select(parts => new Package(new PackageId(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : string.Empty, default(PackageVersion)), null))
                .ToList();
        }
    }
}
