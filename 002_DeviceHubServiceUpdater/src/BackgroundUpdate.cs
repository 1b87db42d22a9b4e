using System.Threading.Tasks;
using Common;
using Common.Utils;

namespace DeviceHub.ServiceUpdater
{
    /// <summary>
    /// The service update as the background tasks run it after the app was installed or updated.
    /// </summary>
    public sealed class BackgroundUpdate : IUpdaterCallback
    {
        private readonly ServiceUpdateManager _manager;

        public BackgroundUpdate()
        {
            using (Factory factory = new Factory())
            {
                _manager = factory.GetManager();
            }
        }

        /// <summary>
        /// The outcome of the last UpdateIfNeeded.
        /// </summary>
        public UpdateStatus Status { get; private set; }

        /// <summary>
        /// Returns whether an update was needed; Status tells how it went.
        /// </summary>
        public async Task<bool> UpdateIfNeeded()
        {
            if (!_manager.NeedToUpdate())
            {
                Status = UpdateStatus.UpdateNotNeeded;
                return false;
            }

            await _manager.InstallUpdateAndStartService(this);
            return true;
        }

        void IUpdaterCallback.UpdateCompleted(UpdateStatus status)
        {
            Tracer.Trace("Service update status: " + status);
            Status = status;
        }

        /// <summary>
        /// Only a successful update has a new service configuration to apply.
        /// </summary>
        public bool UpdateServiceConfig()
        {
            return Status == UpdateStatus.Success && _manager.UpdateServiceConfig();
        }

        public bool IsRebootNeeded()
        {
            return _manager.NeedToReboot();
        }

        /// <summary>
        /// A tap on the toast opens the app on its restart page.
        /// </summary>
        public void ShowToast(string content, bool silent)
        {
            string launch = string.Format("{{{0}={1},{2}={3}}}",
                AppDefinitions.ToastLaunchKeyType, AppDefinitions.ToastLaunchValueToast,
                AppDefinitions.ToastLaunchKeyTarget, AppDefinitions.ToastLaunchValueRestartPage);
            Common.Utils.Utils.ShowToast(content, silent, launch);
        }
    }
}
