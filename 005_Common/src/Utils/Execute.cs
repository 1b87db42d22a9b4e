/*
 * Runs an action on the UI thread: inline when already there, otherwise queued on the main view's
 * dispatcher at normal priority without waiting; in a background task the action is dropped.
 */
using System;
using Windows.UI.Core;
using Windows.ApplicationModel.Core;

namespace Common.Utils
{
    public class Execute
    {
        public static void OnUiThread(Action action)
        {
            if (Helper.IsBackgroundTask)
            {
                return;
            }
            CoreDispatcher uiDispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            if (IsRunningOnUiThread(uiDispatcher))
            {
                action();
                return;
            }

            var ignored = uiDispatcher.RunAsync(CoreDispatcherPriority.Normal, new DispatchedHandler(action));
        }

        private static bool IsRunningOnUiThread(CoreDispatcher dispatcher)
        {
            return dispatcher.HasThreadAccess;
        }
    }
}
