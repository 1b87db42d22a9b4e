using System;
using System.Threading.Tasks;
using Common.Utils;

namespace DeviceHub.ServiceUpdater
{
    /// <summary>
    /// Installs the service content that the app package carries and runs it in the plug-in
    /// service host. The service is known to the host by its file name from the service
    /// configuration.
    /// </summary>
    public class ServiceUpdateManager
    {
        private const int SERVICE_SUCCESS_CODE = 0;
        private const int TRUE = 1;

        private readonly DeviceHubContentUpdater _updater;
        private readonly PluginServiceHost _serviceHost;

        public ServiceUpdateManager(DeviceHubContentUpdater updater, PluginServiceHost serviceHost)
        {
            _updater = updater;
            _serviceHost = serviceHost;
        }

        /// <summary>
        /// Blocks until the check is done; the check runs on the thread pool, so a caller on the UI
        /// thread does not wait on itself.
        /// </summary>
        public bool NeedToUpdate()
        {
            Tracer.Trace(">>>");
            ServiceConfiguration configuration = ReadServiceConfiguration();
            bool needed = configuration != null && Task.Run(() => _updater.IsUpdateNeeded(configuration)).Result;
            Tracer.Trace("<<< " + needed);
            return needed;
        }

        /// <summary>
        /// The callback is called on the caller's context once the update has ended, whatever its
        /// status.
        /// </summary>
        public async Task InstallUpdateAndStartService(IUpdaterCallback callback)
        {
            Tracer.Trace(">>>");
            UpdateStatus status = await InstallUpdate();
            Tracer.Trace("<<< " + status);
            callback.UpdateCompleted(status);
        }

        public bool UpdateServiceConfig()
        {
            return _serviceHost.UpdateServiceConfig();
        }

        public bool NeedToReboot()
        {
            return _serviceHost.IsRebootNeeded();
        }

        private async Task<UpdateStatus> InstallUpdate()
        {
            if (!_serviceHost.IsRunning)
            {
                return UpdateStatus.PluginServiceHostNotRunning;
            }

            ServiceConfiguration configuration = ReadServiceConfiguration();
            if (configuration == null)
            {
                return UpdateStatus.Unsupported;
            }

            // Nothing is stopped until there is content to put in its place.
            if (!await _updater.IsContentPackaged(configuration))
            {
                return UpdateStatus.NotInstalled;
            }

            string serviceId = configuration.SvcDll;
            int isLoaded;
            if (_serviceHost.IsServiceLoaded(serviceId, out isLoaded) != SERVICE_SUCCESS_CODE)
            {
                return UpdateStatus.PluginServiceHostNotRunning;
            }
            if (isLoaded == TRUE)
            {
                Tracer.Trace("Unloading " + serviceId);
                if (_serviceHost.UnloadService(serviceId) != SERVICE_SUCCESS_CODE)
                {
                    return UpdateStatus.UnloadServiceFailed;
                }
                if (_serviceHost.IsServiceLoaded(serviceId, out isLoaded) != SERVICE_SUCCESS_CODE || isLoaded == TRUE)
                {
                    return UpdateStatus.ServiceRefusedToStop;
                }
            }

            if (!await _updater.CopyContent(configuration))
            {
                return UpdateStatus.CopyingNewFilesFailed;
            }

            string servicePath = DeviceHubContentUpdater.ServicePath(configuration);
            int loadResult = _serviceHost.LoadService(serviceId, servicePath);
            Tracer.Trace(String.Format("Loading {0} from {1}: {2}", serviceId, servicePath, loadResult));
            if (loadResult != SERVICE_SUCCESS_CODE)
            {
                return UpdateStatus.LoadServiceFailed;
            }

            // The version is recorded last, so an update that stopped half way is tried again.
            if (!await _updater.SetInstalledVersion(configuration))
            {
                return UpdateStatus.CopyingNewFilesFailed;
            }

            return UpdateStatus.Success;
        }

        /// <summary>
        /// Returns null when the phone's service configuration cannot be read.
        /// </summary>
        private static ServiceConfiguration ReadServiceConfiguration()
        {
            try
            {
                return ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            }
            catch (Exception e)
            {
                Tracer.Trace("Service configuration unreadable: " + e.Message);
                return null;
            }
        }
    }
}
