/*
 * Install outcomes: first install, not updated, updated, no paired devices.
 */
namespace Common.Utils
{
    public enum InstallationStatus
    {
        FirstTimeInstall,
        NotUpdated,
        Updated,
        NoPairedDevicesFound,
    }
}
