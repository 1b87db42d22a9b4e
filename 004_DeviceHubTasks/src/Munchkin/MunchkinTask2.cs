/*
 * Raises a toast when an OEM trigger reports a USB dock firmware update. It reads the trigger
 * details addressed to this task type and builds a resume string that opens the update page for
 * the named device. It then shows a localized toast containing the device name. Any exception is
 * traced and swallowed, so the dispatching task never sees a failure here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Utils;
using Windows.ApplicationModel.Background;
using DeviceHub.ServiceWrapper;


namespace DeviceHub.Tasks.Munchkin
{
    internal sealed class MunchkinTask2 : IBackgroundTask
    {
        #region IBackgroundTask implementation
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Common.Utils.Tracer.Trace(">>>", TRACE_ZONE.GENERAL_INFO);
            try
            {
                IDictionary<string, string> details = Common.Utils.OemTrigger.ForTask(taskInstance, typeof(MunchkinTask2)).TriggerDetails;
                new UsbDockFirmwareHelper();

                // The doubled braces are literal braces, so a name of X gives
                // {type=toast,target=updatepage,targetparameter=||X}, which is passed with the
                // toast.
                string toastResume = string.Format(CultureInfo.InvariantCulture, "{{{0}={1},{2}={3},{4}=||{5}}}", "type", "toast", "target", "updatepage", "targetparameter", details["name"]);

                string name = string.Empty;

                // The toast is shown only when the trigger details carry a "name" entry; that
                // value fills the placeholder in the localized text.
                if (details.TryGetValue("name", out name)) //device name
                {
                    string toastText = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubFWUpdateAvailableToastText"), name);
                    Common.Utils.Tracer.Trace(string.Format("sending toast: {0}", toastText));
                    Common.Utils.Utils.ShowToast(toastText, false, toastResume);
                }
               
            }
            catch (Exception ex)
            {
                Common.Utils.Tracer.Trace(ex.Message, TRACE_ZONE.GENERAL_ERROR);
            }
            Common.Utils.Tracer.Trace("<<<");
        }
        #endregion IBackgroundTask implementation
    }
}
