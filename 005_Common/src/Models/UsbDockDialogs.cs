using System;
using System.Threading.Tasks;
using Windows.UI.Popups;

using Common.Utils;

namespace Common.Models
{
    /// <summary>
    /// Fixed command order: index 0 is "try again", index 1 is "cancel".
    /// </summary>
    public static class UsbDockDialogs
    {
        /// <summary>
        ///  Shows the firmware update failed dialog with try again and cancel options.
        /// </summary>
        /// <param name="okAction">a OK action</param>
        /// <param name="cancelAction">a cancel action</param>
        /// <returns></returns>
        public static async Task ShowFirmwareUpdateFailedError(UICommandInvokedHandler okAction, UICommandInvokedHandler cancelAction)
        {
            var dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateFailedText"),
                LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateFailedHeaderText"));

            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubTryAgainButtonText"), okAction));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"),
                cancelAction));
            // Enter picks "try again" and the back key picks "cancel", so these indices must
            // follow the order the commands are added in.
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 1;

            await dialog.ShowAsync();
        }
    }
}
