/*
 * Holds one DeviceHubConfig created with the object and passes its GetDeviceHubConfig result
 * straight through, returning null only if that instance is null.
 */
using Windows.ApplicationModel.Core;
using Windows.UI.Xaml.Media.Animation;
using DeviceHub;
using DeviceHub.ServiceWrapper;

namespace Common.Utils
{
    public class DhConfig
    {
        #region Local members

        private readonly DeviceHubConfig _config = new DeviceHubConfig();

        #endregion
        #region Public methods

        public string GetServiceConfiguration()
        {
            return _config == null ? null : _config.GetDeviceHubConfig();
        }

        #endregion
    }
}
