using System.Collections.Generic;
using Windows.ApplicationModel.Background;

namespace DeviceHub.Tasks
{
    /// <summary>
    /// The OEM task dispatcher's own interface: the sub-tasks it runs, each for the service events it
    /// is registered for.
    /// </summary>
    public interface IOemBackgroundTaskClass
    {
        void RegisterBackgroundTask(IBackgroundTask backgroundTask);

        void RegisterBackgroundTask(IBackgroundTask backgroundTask, string eventName);

        void RegisterBackgroundTask(IBackgroundTask backgroundTask, IList<string> eventNames);

        void UnregisterBackgroundTask(IBackgroundTask backgroundTask);
    }
}
