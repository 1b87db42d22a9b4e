/*
 * Builds and shows the Bluetooth connection message dialogs, with all visible text looked up
 * through LocalizationManager by resource key. Callers pass UICommandInvokedHandler delegates, and
 * each one runs when the user picks its button. Each method awaits ShowAsync, so the returned task
 * completes only once the dialog is dismissed. The two-button dialogs add the positive action
 * first and Cancel second, and the index settings rely on that order. The methods share no state.
 */
using Common.Utils;
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace Common.Gatt
{
    public static class ConnectionDialogs
    {

        /// <summary>
        /// Dialog indicating that the connection process failed
        /// </summary>
        /// <returns>IO task</returns>
        public static async Task ShowCouldNotConnectError(UICommandInvokedHandler okAction, UICommandInvokedHandler cancelAction)
        {
            MessageDialog dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubFailedConnectDialogText"), LocalizationManager.GetString("NLNokiaDeviceHubTryAgainDialogTitleText"));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubTryAgainButtonText"), okAction));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            // The indexes refer to the order of the Commands.Add calls above. Index 0 makes Enter
            // run okAction, and index 1 makes Escape or back run cancelAction, so cancelAction
            // also runs when the dialog is dismissed. Swapping the adds would swap those keys.
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 1;
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Dialog indicating that the pairing process failed
        /// </summary>
        /// <returns>IO task</returns>
        public static async Task ShowCouldNotPairError(UICommandInvokedHandler okAction, UICommandInvokedHandler cancelAction)
        {
            MessageDialog dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubFailedPairText"), LocalizationManager.GetString("NLNokiaDeviceHubTryAgainDialogTitleText"));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubTryAgainButtonText"), okAction));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 1;
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Dialog asking the user to confirm the reset
        /// </summary>
        /// <returns>IO task</returns>
        public static async Task ShowResetConfirmation(UICommandInvokedHandler resetAction, UICommandInvokedHandler cancelAction)
        {
            MessageDialog dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubResetDialogText"), LocalizationManager.GetString("NLNokiaDeviceHubResetDialogTitleText"));
            // The Reset button is at index 0, so it becomes the default and Enter confirms the
            // destructive reset rather than cancelling.
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubResetButtonText"), resetAction));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText"), cancelAction));
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 1;
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Dialog indicating that the accessory is either powered off or out of range.
        /// </summary>
        /// <returns>IO operation's task</returns>
        public static async Task ShowAccessoryUnavailableErrorDialog(UICommandInvokedHandler okAction)
        {
            // Reuses the body text of the could-not-connect dialog under a different title. Only
            // one command is added, so no cancel index is set.
            MessageDialog dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubFailedConnectDialogText"), LocalizationManager.GetString("NLNokiaDeviceHubUnavailableDialogTitleText"));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText"), okAction));
            dialog.DefaultCommandIndex = 0;
            await dialog.ShowAsync();
        }


        /// <summary>
        /// Shows a dialog informing the user that the Bluetooth device is off.
        /// </summary>
        /// <returns>Task for the dialog</returns>
        public static async Task ShowEnableBluetoothFailedErrorDialog()
        {
            // No commands are added, so MessageDialog shows its own close button and no caller
            // code runs when it is dismissed.
            MessageDialog dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedStateText"), LocalizationManager.GetString("NLPreciousSomethingWentWrongTitleText"));
            await dialog.ShowAsync();
        }
    }
}
