/*
 * Builds and shows modal message dialogs for tag-related failures and one confirmation, each
 * awaiting the dialog until the user dismisses it. Every method reads its title, message and
 * button labels from LocalizationManager by key, adds one or two commands, sets which command
 * Enter and Escape select, and then awaits ShowAsync. Two-button dialogs take caller-supplied
 * handlers, so the caller decides what retry, proceed or cancel does. One-button dialogs attach no
 * handler, so they only inform the user.
 */
using Common.Utils;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace Common.TreasureTag
{
    public static class TreasureTagDialogs
    {
        /// <summary>
        /// The first button (retry) runs okAction and the second runs cancelAction; the returned
        /// task completes only after one of them is chosen or the dialog is dismissed.
        /// </summary>
        public static async Task ShowErrorDialog(UICommandInvokedHandler okAction,
            UICommandInvokedHandler cancelAction)
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLPreciousSomethingWrongDialogText"),
            LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLPreciousAddAgainButtonText"), okAction));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            // Index 0 makes retry the Enter-key choice, and index 1 on the next line maps Escape
            // or back to the cancel button, so dismissing the dialog also runs cancelAction.
            alert.DefaultCommandIndex = 0;
            alert.CancelCommandIndex = 1;
            await alert.ShowAsync();
        }

        /// <summary>
        /// onMute picks the message: true uses the mute-failure text and false uses the
        /// unmute-failure text, under the same shared title.
        /// </summary>
        public static async Task ShowMuteErrorDialog(bool onMute)
        {
            // The empty value is never shown, because both branches below overwrite it.
            var message = string.Empty;
            if (onMute)
            {
                message = LocalizationManager.GetString("NLPreciousAutomutefailDialogText");
            }
            else
            {
                message = LocalizationManager.GetString("NLPreciousFailtoUnmuteAutomuteDialogText");
            }
            var alert = new MessageDialog(message,
            LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            // The single button has no handler, so the caller cannot tell how the dialog closed,
            // only that the awaited task finished.
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText")));
            alert.DefaultCommandIndex = 0;
            await alert.ShowAsync();
        }

        /// <summary>
        /// Same two-button layout and Enter/Escape mapping as ShowErrorDialog, but with an OK label
        /// and the background-task-stopped message.
        /// </summary>
        public static async Task ShowBatterySaverModeErrorDialog(UICommandInvokedHandler okAction,
            UICommandInvokedHandler cancelAction)
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLPreciousBackgroundTaskStopText"),
            LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText"), okAction));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            alert.DefaultCommandIndex = 0;
            alert.CancelCommandIndex = 1;
            await alert.ShowAsync();
        }

        /// <summary>
        /// Informational only; it has one handler-less OK button like ShowConnectErrorDialog.
        /// </summary>
        public static async Task ShowQuietZoneNotAddedErrorDialog()
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLPreciousFailtoAddAutomutezoneDialogText"),
            LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText")));
            alert.DefaultCommandIndex = 0;
            await alert.ShowAsync();
        }

        public static async Task ShowConnectErrorDialog()
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLPreciousSomethingWentWrongTagRemoveText"),
            LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText")));
            alert.DefaultCommandIndex = 0;
            await alert.ShowAsync();
        }

        /// <summary>
        /// Unlike most dialogs here, this one and the Wi-Fi dialog use their own title key instead
        /// of the shared something-went-wrong title.
        /// </summary>
        public static async Task ShowNotificationsOffErrorDialog(UICommandInvokedHandler okAction,
            UICommandInvokedHandler cancelAction)
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLDevicehubNotioffalertText"),
            LocalizationManager.GetString("NLDevicehubNotiAlertOffText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText"), okAction));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            alert.DefaultCommandIndex = 0;
            alert.CancelCommandIndex = 1;
            await alert.ShowAsync();
        }

        public static async Task ShowWifiOffErrorDialog(UICommandInvokedHandler okAction,
            UICommandInvokedHandler cancelAction)
        {
            var alert = new MessageDialog(LocalizationManager.GetString("NLDevicehubWifeoffguideText"),
            LocalizationManager.GetString("NLDevicehubWifiisoffText"));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText"), okAction));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            alert.DefaultCommandIndex = 0;
            alert.CancelCommandIndex = 1;
            await alert.ShowAsync();
        }

        /// <summary>
        /// name fills the {0} placeholder of the localized template; a null name is formatted as an
        /// empty string.
        /// </summary>
        public static async Task ShowUpdateCancelConfirmation(string name,UICommandInvokedHandler stayAction,
         UICommandInvokedHandler cancelAction)
        {
            var content = string.Format(LocalizationManager.GetString("NLPreciousFWupdateinteruptContentText"), name);
            var alert = new MessageDialog(content,
                LocalizationManager.GetString("NLPreciousFWupdateinteruptTitleText"));
            // Stay is index 0, so Enter keeps the user on the update via stayAction. Leave is
            // index 1, so Escape or back runs cancelAction and counts as leaving the update.
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLPreciousFWupdateStayButtonText"), stayAction));
            alert.Commands.Add(new UICommand(LocalizationManager.GetString("NLPreciousFWupdateLeaveButtonText"), cancelAction));
            alert.DefaultCommandIndex = 0;
            alert.CancelCommandIndex = 1;
            await alert.ShowAsync();
        }
    }
}
