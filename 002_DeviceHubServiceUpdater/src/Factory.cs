/*
 * Builds and caches the service-update objects. GetManager lazily creates one ServiceUpdateManager
 * from the cached content updater and a new service host, then returns the same instance on later
 * calls. Dispose only clears the cached references, so a later call to a getter builds new
 * instances.
 */
using Common.Utils;
using DeviceHub.ServiceWrapper;
using DeviceHub_ServiceUpdateRT;
using System;

namespace DeviceHub.ServiceUpdater
{
    public  class Factory:IDisposable
    {
        DeviceHubContentUpdater _updater;
        ServiceUpdateManager _updateManager;

        public DeviceHubContentUpdater GetUpdater()
        {
            Tracer.Trace(">>>");
            if (_updater == null)
            {
                // The updater receives two separate DHFile instances, and only one of them is
                // wrapped in an XorEncoder.
                _updater = new DeviceHubContentUpdater(new XorEncoder(new DHFile()), new DHFile());
            }
            Tracer.Trace("<<<");
            return _updater;
        }
        /// <summary>
        /// Nothing is cached here, so each call creates a new PluginService and a new host around
        /// it.
        /// </summary>
        public PluginServiceHost GetServiceHost()
        {
            DeviceHub_ServiceUpdateRT.PluginService svc = new DeviceHub_ServiceUpdateRT.PluginService();
            PluginServiceHost sh = new PluginServiceHost(svc);
            return sh;

        }
        public ServiceUpdateManager GetManager()
        {
            if (_updateManager == null)
            {
                _updateManager = new ServiceUpdateManager(GetUpdater(), GetServiceHost());
            }

            return _updateManager;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool dispose)
        {
            Tracer.Trace(">>>");
            if (dispose)
            {
                _updater = null;
                _updateManager = null;
                Tracer.Trace("<<<");
            }
        }

    }
}
