/*
 * Shows modal message dialogs for the wireless charger, with every string looked up through
 * LocalizationManager by key. Each method builds a MessageDialog, adds its buttons, and awaits
 * ShowAsync, so the returned task finishes only when the user closes the dialog. The methods share
 * no state and can be called in any order.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace Common.WirelessCharger
{
    public static class WirelessChargerDialogs
    {
        public async static Task ShowSettingsMissingDialog()
        {
            var dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubWLCMissingSettingText"), LocalizationManager.GetString("NLNokiaDeviceHubWLCMissingSettingTitleText"));
            // This button has no handler, so choosing it only closes the dialog, and any reset
            // work has to happen in the caller after the await.
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubResetButtonText")));
            // Index 0 makes the single button the one that Enter triggers.
            dialog.DefaultCommandIndex = 0;

            await dialog.ShowAsync();
        }

        public async static Task ShowResetInstructionsDialog()
        {
            var dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubResetWLCText"), LocalizationManager.GetString("NLNokiaDeviceHubResetWLCTitleText"));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText")));
            dialog.DefaultCommandIndex = 0;

            await dialog.ShowAsync();
        }

        public async static Task ShowSomeoneElsePairedErrorDialog()
        {
            // The title reuses the key of the reset instructions dialog.
            var dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubMyrskySomeonePairedText"), LocalizationManager.GetString("NLNokiaDeviceHubResetWLCTitleText"));
            dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubOkButtonText")));
            dialog.DefaultCommandIndex = 0;

            await dialog.ShowAsync();
        }

        public async static Task ShowGoToAccessoryAppSettingsDialog(RPCInterface rpc)
        {
            // When rpc is null, no dialog appears and the task completes at once.
            if (rpc != null)
            {
                var dialog = new MessageDialog(LocalizationManager.GetString("NLNokiaDeviceHubAppNotifFailedDialogInfoText"));
                // The lambda runs only if the user picks Settings; Cancel has no handler and just
                // closes the dialog.
                dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubSettingsButtonText"), (handler) => { rpc.LaunchAccessoryAppSetting(); }));
                dialog.Commands.Add(new UICommand(LocalizationManager.GetString("NLNokiaDeviceHubCancelButtonText")));

                await dialog.ShowAsync();
            }
        }

    }
}
