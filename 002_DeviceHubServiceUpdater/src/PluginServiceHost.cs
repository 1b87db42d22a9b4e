/*
 * Wraps a PluginService: it registers the service on construction, and it unregisters and closes
 * the service on disposal. Most members forward to the service and turn any exception into a
 * failure value: -1 for int results, false for bool results and an empty string for the path.
 * Callers check return codes instead of catching exceptions, except for Sleep and IsRebootNeeded,
 * which pass exceptions through. IsRunning is derived from IsRegistered.
 */
using System;
using DeviceHub_ServiceUpdateRT;

namespace DeviceHub.ServiceUpdater
{
    // Summary:
    //      Plugin service wrapper - it handles the Register/Unregister methods
    public class PluginServiceHost : IDisposable
    {
        /// <summary>
        /// Zero is the service's success code; -1 is what the wrappers return when the service call
        /// throws.
        /// </summary>
        private const int SERVICE_SUCCESS_CODE = 0;
        private const int SERVICE_FAILED_ERROR_CODE = -1;
        /// <summary>
        /// Integer flags used for out parameters such as isLoaded.
        /// </summary>
        private const int TRUE = 1;
        private const int FALSE = 0;

        // Variable: m_pluginService
        //      plugin service reference 
        private PluginService m_pluginService = null;

        /// <summary>
        /// The service is registered at once and Register's code is discarded, so a failed
        /// registration shows only later through IsRegistered or IsRunning. A null service does not
        /// throw here, because Register catches the resulting exception.
        /// </summary>
        public PluginServiceHost(PluginService pluginServiceHost)
        {
            m_pluginService = pluginServiceHost;
            Register();
        }

        public void Sleep(int milisec)
        {
            m_pluginService.Sleep(milisec);
        }

        public bool IsRebootNeeded()
        {
            return m_pluginService.IsRebootNeeded();
        }

        public bool IsRunning
        {
            get
            {
                // Any nonzero code counts as not running, including -1 from a thrown exception.
                return (0 == IsRegistered());
            }
        }

        /// <summary>
        /// Returns an empty string on error
        /// </summary>
        public string GetServicePath(string guid)
        {
            // Starts empty so that a throw before the service assigns the out parameter returns an
            // empty string. The code in ret is only traced, so a nonzero code still returns
            // whatever path the service set.
            string path = String.Empty;
            
            try
            {
                int ret = m_pluginService.GetServicePath(guid, out path);
                Common.Utils.Tracer.Trace("GetServicePath ret=" + ret);             
            }
            catch
            {
                Common.Utils.Tracer.Trace("GetServicePath threw an exception");       
            }

            return path;
        }

        public int IsServiceLoaded(string guid, out int isLoaded)
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.IsServiceLoaded(guid, out isLoaded);
            }
            catch
            {
                // The out parameter must be assigned on every path, so a throw reports not loaded
                // (0) along with -1.
                isLoaded = FALSE;
                res = SERVICE_FAILED_ERROR_CODE;
            }

            return res;
        }

        public int LoadService(string guid, string path)
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.LoadService(guid, path);
            }
            catch
            {
                res = SERVICE_FAILED_ERROR_CODE;
            }
            return res;
        }

        public int UnloadService(string guid)
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.UnloadService(guid);
            }
            catch
            {
                res = SERVICE_FAILED_ERROR_CODE;
            }

            return res;
        }

        public int IsRegistered()
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.IsRegistered();
            }
            catch
            {
                res = SERVICE_FAILED_ERROR_CODE;
            }
            return res;
        }

        public int Register()
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.Register();
            }
            catch
            {
                res = SERVICE_FAILED_ERROR_CODE;
            }
            return res;
        }

        public int UnRegister()
        {
            int res = SERVICE_SUCCESS_CODE;
            try
            {
                res = m_pluginService.UnRegister();
            }
            catch
            {
                res = SERVICE_FAILED_ERROR_CODE;
            }
            return res;
        }

        public bool UpdateServiceConfig()
        {
            bool isSuccess = false;
            try
            {
                // Only an exact 0 counts as success, so a code of 1 or -1 both become false.
                isSuccess = m_pluginService.UpdateServiceConfig() == SERVICE_SUCCESS_CODE;
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        public bool Reboot()
        {
            bool isSuccess = false;
            try
            {
                isSuccess = (m_pluginService.Reboot() == SERVICE_SUCCESS_CODE);
            }
            catch
            {
                isSuccess = false;
            }

            return isSuccess;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Passing true lets Dispose(bool) release the service. SuppressFinalize keeps any
            // finalizer a derived class adds from running after this cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// UnRegister pluginService if needed and close it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // UnRegister's result is ignored here, and unlike the UnRegister wrapper its
            // exceptions are not caught. The field is not cleared, so a second Dispose calls the
            // service again.
            if(disposing && m_pluginService != null)
            {
                m_pluginService.UnRegister();
                m_pluginService.Close();
            }
        }
        #endregion
    }
}
