/*
 * A background task whose Run is empty and takes no deferral, so Windows treats it as finished as
 * soon as Run returns.
 */
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Management.Deployment;

namespace DeviceHub.Tasks
{
    public sealed class PreInstallTask : IBackgroundTask
    {
        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // Do nothing
        }
    }
}
