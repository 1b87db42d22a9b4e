/*
 * Install a service file packaged in the test's output folder into the phone's service folder,
 * start it in the stub plugin host, and check the status reported through the callback. Each test
 * writes its own package with Package, and disposing deletes it so the next test starts with
 * nothing packaged. Manager wires the content updater to a decoder that copies bytes unchanged,
 * while BackgroundUpdate is used as it stands.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Utils;
using DeviceHub.ServiceUpdater;
using DeviceHub.Stubs;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// The service update: the packaged content goes to the service folder and runs in the plug-in service host.
    /// The package is the test's output folder; its service content is removed after each test.
    /// </summary>
    public class ServiceUpdaterTests : PhoneTest, IDisposable
    {
        private readonly string _packaged;
        private readonly string _servicePath;

        public ServiceUpdaterTests()
        {
            var configuration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            // The package path is the output folder, then Service, then the SvcDll name from the
            // configuration.
            _packaged = Path.Combine(AppContext.BaseDirectory, "Service", configuration.SvcDll);
            _servicePath = DeviceHubContentUpdater.ServicePath(configuration);
            // The service folder's parent is the app's DeviceHub folder, which the phone has.
            Directory.CreateDirectory(PhoneRoot.Map(configuration.RootFolder));
        }

        void IDisposable.Dispose()
        {
            // Deletes the package before the base class's cleanup; File.Delete does nothing if the
            // package was never written.
            File.Delete(_packaged);
            Dispose();
        }

        private void Package(string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_packaged));
            File.WriteAllText(_packaged, content);
        }

        /// <summary>The test's packaged content is plain, so the decoding step only copies it.</summary>
        private sealed class PlainContent : IEncoder
        {
            /// <summary>
            /// Only stream decoding is reached during installs, and it copies the content byte for
            /// byte.
            /// </summary>
            public void Decode(Stream input, Stream output) => input.CopyTo(output);
            public void Encode(Stream input, Stream output) => throw new NotSupportedException();
            public void Decode(string input, string output) => throw new NotSupportedException();
            public void Encode(string input, string output) => throw new NotSupportedException();
        }

        private sealed class Callback : IUpdaterCallback
        {
            public UpdateStatus? Status;
            /// <summary>
            /// Holds the last status reported, or stays null if the updater never reports.
            /// </summary>
            public void UpdateCompleted(UpdateStatus status) => Status = status;
        }

        private static ServiceUpdateManager Manager() =>
            new ServiceUpdateManager(new DeviceHubContentUpdater(new PlainContent(), new DHFile()), new Factory().GetServiceHost());

        private static async Task<UpdateStatus?> Install(ServiceUpdateManager manager)
        {
            var callback = new Callback();
            await manager.InstallUpdateAndStartService(callback);
            // Read after the await, so it is null if the callback never ran.
            return callback.Status;
        }

        [Fact]
        public async Task PackagedContentIsInstalledLoadedAndThenCurrent()
        {
            var manager = Manager();
            // Nothing is packaged yet, so no update is due.
            Assert.False(manager.NeedToUpdate());
            Package("MZ service");
            Assert.True(manager.NeedToUpdate());

            Assert.Equal(UpdateStatus.Success, await Install(manager));

            // The content arrives unchanged at the service path.
            Assert.Equal("MZ service", File.ReadAllText(PhoneRoot.Map(_servicePath)));
            // The plugin host marks the loaded service with a .loaded file named after it.
            Assert.True(File.Exists(Path.Combine(Root, "service", "plugins", "DeviceHubService.dll.loaded")));
            Assert.False(manager.NeedToUpdate());
            Assert.True(manager.UpdateServiceConfig());
            // After an install the config update succeeds and a reboot is due.
            Assert.True(manager.NeedToReboot());
        }

        [Fact]
        public async Task BackgroundUpdateStopsAtTheHiddenDecodingStep()
        {
            Package("encoded service");
            var update = new BackgroundUpdate();

            // True because an update was due and was attempted, even though it fails.
            Assert.True(await update.UpdateIfNeeded());

            // Its decoding step fails on this plain content, reported as CopyingNewFilesFailed, so
            // nothing is installed and neither a config update nor a reboot follows.
            Assert.Equal(UpdateStatus.CopyingNewFilesFailed, update.Status);
            Assert.False(File.Exists(PhoneRoot.Map(_servicePath)));
            Assert.False(update.UpdateServiceConfig());
            Assert.False(update.IsRebootNeeded());
        }

        [Fact]
        public async Task HostNotRunningLeavesTheServiceAlone()
        {
            // An empty stopped file in the plugins folder makes the host count as not running.
            Write(Path.Combine(Root, "service", "plugins", "stopped"), "");
            Package("MZ service");

            // The host check fails before anything is copied.
            Assert.Equal(UpdateStatus.PluginServiceHostNotRunning, await Install(Manager()));
            Assert.False(File.Exists(PhoneRoot.Map(_servicePath)));
        }

        [Fact]
        public async Task LoadFailureIsReportedAndTheUpdateStaysDue()
        {
            // Unlike the "MZ service" content above, this content fails to load.
            Package("not a loadable image");
            var manager = Manager();

            Assert.Equal(UpdateStatus.LoadServiceFailed, await Install(manager));
            // The failed update stays due.
            Assert.True(manager.NeedToUpdate());
        }
    }
}
