/*
 * Lets the updater report the final UpdateStatus of an update to a listener.
 */
using System.Runtime.InteropServices.WindowsRuntime;

namespace DeviceHub.ServiceUpdater
{
    public interface IUpdaterCallback
    {
        void UpdateCompleted(UpdateStatus status);
    }
}
