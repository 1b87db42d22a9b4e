/*
 * Provides a test page whose buttons each trigger one piece of user-facing output without the
 * device events that would normally cause it. Some buttons show toasts built from localized
 * strings, some show modal dialogs from the connection, tag, charger and dock dialog helpers, and
 * others navigate to another page with parameters. Toast handlers fetch a resource string, fill
 * any placeholder with the literal "NAME", and pass it to the shared ShowToast helper. Navigation
 * handlers pick the first paired device with a given AccessoryId. All dock buttons funnel through
 * MunchkinUpdate, which rewrites the paired dock's status before opening FirmwareUpdatePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHub.App.Common;
using DeviceHub.App.TreasureTag.Pages;
using Common;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using Common.WirelessCharger;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.Pages
{
    public sealed partial class LvtTestsPage : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced. The two navigation overrides
        /// dereference it, so it has to exist before the first navigation event reaches the page.
        /// </summary>
        private NavigationHelper navigationHelper;

        public LvtTestsPage()
        {
            this.InitializeComponent();
            // Passes the page itself, so the helper is tied to this instance.
            this.navigationHelper = new NavigationHelper(this);
        }

        /// <summary>
        /// Read-only access to the helper built in the constructor.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Forwards each arrival to the helper. These two overrides are the only places on this
            // page that hand navigation events to it.
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private void NavigateToRestartPageButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Navigates the hosting Frame to RestartPage without a parameter.
            this.Frame.Navigate(typeof(RestartPage));
        }

        private void ShowRestartToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // This resource string is shown as-is, with no string.Format call, so no name is
            // substituted. The false flag is passed straight through to ShowToast.
            string message = LocalizationManager.GetString("NLNokiaDeviceHubRestartToastText");
            global::Common.Utils.Utils.ShowToast(message, false);
        }

        //----------------------------------------------------- G A T T   C O N N E C T I V I T Y
        private async void CouldNotConnectButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Both command callbacks have empty bodies, so nothing on this page runs after the
            // user's choice. Because the handler is async void, an exception from the awaited
            // helper is raised on the UI synchronization context instead of being returned to a
            // caller.
            await ConnectionDialogs.ShowCouldNotConnectError(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void CouldNotPairButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await ConnectionDialogs.ShowCouldNotPairError(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void ShowResetConfirmationButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await ConnectionDialogs.ShowResetConfirmation(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void ShowAccessoryUnavailableErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // This helper takes a single callback instead of two. Like the others, it is empty.
            await ConnectionDialogs.ShowAccessoryUnavailableErrorDialog(
                command =>
                {
                });
        }

        private void BatteryLowToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubBuiltInBatteryLowToastText");
            // string.Format puts the literal "NAME" into the placeholder. For example, a resource
            // reading "{0} battery low" would show "NAME battery low". A resource with no
            // placeholder is shown unchanged, and one that refers to {1} or higher would throw
            // FormatException.
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), false);
        }

        private void ConnectedStatusTileButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubDevicesConnectedStatusTileText");
            // Uses the same formatting pattern as the battery toast, with the connected-status
            // tile string.
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), false);
        }

        private void ConnectedToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubAccessoryConnectedToastText");
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), false);
        }

        private void EnableToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Enable and disable strings are shown unformatted, each with the false flag.
            string message = LocalizationManager.GetString("NLNokiaDeviceHubEnableButtonText");
            global::Common.Utils.Utils.ShowToast(message, false);
        }

        private void DisableToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubDisabledStateText");
            global::Common.Utils.Utils.ShowToast(message, false);
        }

        private void UpdateTaskToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The two update-task toasts differ only in the resource key they use.
            string message = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewDHappToastText");
            global::Common.Utils.Utils.ShowToast(message, false);
        }

        private void UpdateTaskToastWhenTreasureTagIsRemovedButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewTTappToastText");
            global::Common.Utils.Utils.ShowToast(message, false);
        }

        private void NavigateToLocationSettingPageButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            this.Frame.Navigate(typeof(LocationSettingPage));
        }

        //----------------------------------------------------- T R E A S U R E   T A G  
        private void ShowTreasureTagToastButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Uses the same placeholder substitution as the device toasts. The flag stays false
            // here.
            string message = LocalizationManager.GetString("NLPreciousHaveYourLeftBehindToastText");
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), false);
        }

        private void ShowTreasureTagToastKeyPressedButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLPreciousTagRingingToastText");
            // Unlike the previous tag toast, this one passes true to ShowToast.
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        private async void TreasureTagSomethingWentWrongButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowErrorDialog(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void TreasureTagMuteErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The boolean picks the variant: true here and false in the unmute handler below.
            // Otherwise the two handlers are identical.
            await TreasureTagDialogs.ShowMuteErrorDialog(true);
        }

        private async void TreasureTagUnmuteErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowMuteErrorDialog(false);
        }

        private async void TreasureTagBatterySaverModeErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowBatterySaverModeErrorDialog(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void TreasureTagQuietZoneNotAddedErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The quiet-zone and connect error dialogs take no arguments and no callbacks.
            await TreasureTagDialogs.ShowQuietZoneNotAddedErrorDialog();
        }

        private async void TreasureTagConnectErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowConnectErrorDialog();
        }

        private async void TreasureTagNotificationsOffErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowNotificationsOffErrorDialog(
                command =>
                {
                },
                command =>
                {
                });
        }

        private async void TreasureTagWifiOffErrorButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await TreasureTagDialogs.ShowWifiOffErrorDialog(
                command =>
                {
                },
                command =>
                {
                });
        }
        //----------------------------------------------------- M O T I O N   A L E R T

        private void ValoraMotionAlertButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLDeviceHubMotionGuardAlertToastText");
            // The three motion alert toasts share one shape: a "NAME"-substituted string with the
            // true flag. Only the resource key differs.
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        private void ValoraMotionAlertManuallyOffButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLDeviceHubMotionGuardOffToastText");
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        private void ValoraMotionAlertManuallyOnButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLDeviceHubMotionGuardOnToastText");
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        //-----------------------------------------------------  F I R M W A R E   U P D A T E
        private async void TreasureTagFirmwareCancelConfirmationButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The literal "NAME" is the first argument. It is followed by two empty callbacks,
            // like the other dialogs.
            await TreasureTagDialogs.ShowUpdateCancelConfirmation("NAME",
                command =>
                {
                },
                command =>
                {
                });
        }

        private void TreasureTagHelpButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // PairingErrorPage receives a dictionary keyed "device" and "command". Here "device"
            // holds the AccessoryId value itself, not a Device object.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("device", AccessoryId.TreasureTag);
            parameters.Add("command", "Treasure Tag");
            this.Frame.Navigate(typeof(TreasureTag.Pages.PairingErrorPage), parameters);
        }

        private void TreasureTagMiniHelpButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Differs from the handler above only in the Mini AccessoryId and its label.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("device", AccessoryId.TreasureTagMini);
            parameters.Add("command", "Treasure Tag Mini");
            this.Frame.Navigate(typeof(TreasureTag.Pages.PairingErrorPage), parameters);
        }

        private void TreasureTagFirmwareUpdateButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // FirstOrDefault returns null when no paired device has AccessoryId.TreasureTag. In
            // that case null is stored under "device" and passed on to TTFirmwareUpdatePage.
            Device device = DeviceHubWP.App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.AccessoryId == AccessoryId.TreasureTag);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("device", device);
            parameters.Add("command", "Treasure Tag Mini");
            this.Frame.Navigate(typeof(TTFirmwareUpdatePage), parameters);
        }

        //-----------------------------------------------------  W I R E L E S S   C H A R G E R
        private async void WirelessChargerSettingsMissingButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The three wireless charger dialogs take no arguments, and each is awaited until its
            // task completes.
            await WirelessChargerDialogs.ShowSettingsMissingDialog();
        }

        private async void WirelessChargerResetInstructionsButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await WirelessChargerDialogs.ShowResetInstructionsDialog();
        }

        private async void WirelessChargerSomeoneElsePairedButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            await WirelessChargerDialogs.ShowSomeoneElsePairedErrorDialog();
        }

        private void WirelessChargerHelpButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The charger's pairing error page gets only a "command" entry, with no "device" key,
            // unlike the tag variant.
            parameters.Add("command", "Wireless Charger");
            this.Frame.Navigate(typeof(WirelessCharger.Pages.PairingErrorPage), parameters);
        }

        private async void WirelessChargerNotificationConsentButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Hands the app's RpcInterface to the dialog helper, which is the only argument this
            // call needs.
            await WirelessChargerDialogs.ShowGoToAccessoryAppSettingsDialog(DeviceHubWP.App.RpcInterface);
        }

        private void ApplicationFTUButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Sets the auto-removed flag to false on a freshly constructed ApplicationSettings
            // before opening the core FTU. The next handler differs only in setting it to true, so
            // both FTU paths can be reached.
            ApplicationSettings settings = new ApplicationSettings();
            settings.IsTreasureTagApplicationAutoRemoved = false;
            this.Frame.Navigate(typeof(Pages.FtuPage));  // Launch the core app FTU
        }

        private void ApplicationFTUAfterTreasureTagAutoRemoveButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            ApplicationSettings settings = new ApplicationSettings();
            settings.IsTreasureTagApplicationAutoRemoved = true;
            this.Frame.Navigate(typeof(Pages.FtuPage));  // Launch the core app FTU
        }

        private void TreasureTagFTUButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The device is passed directly as the navigation parameter, not in a dictionary. It
            // is null when no tag is paired.
            Device device = DeviceHubWP.App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.AccessoryId == AccessoryId.TreasureTag);
            this.Frame.Navigate(typeof(TreasureTag.Pages.TreasureTagFtuPage), device);  // Launch the treasure tag FTU
        }

        private void WirelessChargerFTUButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The charger FTU looks up the paired device by AccessoryId.Valora, and gets null if
            // none is paired.
            Device device = DeviceHubWP.App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.AccessoryId == AccessoryId.Valora);
            this.Frame.Navigate(typeof(WirelessCharger.Pages.FtuPage), device);  // Launch the Wireless Charger FTU
        }

        private void ClearDeviceListButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
        }

        //-----------------------------------------------------  U S B   D O C K
        private void MunchkinUpdateButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Calling with no argument leaves command null, so MunchkinUpdate adds no "command"
            // entry and only "device" reaches the page.
            MunchkinUpdate();
        }

        private void MunchkinUpdatedButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Passing "idle" is not "updaterequired", so the page receives command
            // "updateactionfinished".
            MunchkinUpdate("idle");
        }

        private void MunchkinMandatoryUpdateAvailableButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Passing "updaterequired" is the only value that gives the page a "command" entry
            // equal to the status itself.
            MunchkinUpdate("updaterequired");
        }

        private void MunchkinOptionalUpdateAvailableButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Passes "failed" as the status. Since it is not "updaterequired", the page receives
            // "updateactionfinished".
            MunchkinUpdate("failed");
        }

        private void MunchkinUpdateAlmostDoneButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The status here is "updatestatus", and the command is again "updateactionfinished".
            MunchkinUpdate("updatestatus");
        }

        private void MunchkinUpdateWorkingOnItButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // "waiting" becomes the device's UpdateStatus. It then follows the same non-required
            // branch.
            MunchkinUpdate("waiting");
        }

        private void MunchkinUpdatingButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // "ongoing" becomes the device's UpdateStatus and follows the same non-required
            // branch.
            MunchkinUpdate("ongoing");
        }

        private void MunchkinLowPowerButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The empty string is not null, so this takes the "updateactionfinished" branch while
            // setting UpdateStatus to empty.
            MunchkinUpdate(string.Empty);
        }

        /// <summary>
        /// Sets up the paired dock so FirmwareUpdatePage shows the state named by command. Every
        /// dock button above calls this with a different argument or none.
        /// </summary>
        private void MunchkinUpdate(string command = null)
        {
            // Takes the first paired device with AccessoryId.Munchkin and casts it to
            // UsbDockDevice. The status, version and properties changes below are written to that
            // object.
            UsbDockDevice device = (UsbDockDevice)DeviceHubWP.App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.AccessoryId == AccessoryId.Munchkin);
            device.UpdateStatus = command;

            // Sets a fixed MCU version so the update page always has a version to display.
            device.McuVersionNumber = "1.2.3";
            // The key is added only when absent, so repeated presses don't add it twice. If
            // "mcufwversion" already exists, its value is left as it was instead of being set to
            // "1.2.3".
            if (!device.Properties.ContainsKey("mcufwversion"))
            {
                device.Properties.Add("mcufwversion", device.McuVersionNumber);
            }
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "device", device } };
            // Chooses the "command" entry: null adds none, "updaterequired" adds "updaterequired",
            // and any other value adds "updateactionfinished".
            if (command != null)
            {
                if (command == "updaterequired")
                {
                    parameters.Add("command", "updaterequired");
                }
                else
                {
                    parameters.Add("command", "updateactionfinished");
                }
            }
            this.Frame.Navigate(typeof(FirmwareUpdatePage), parameters);
        }

        //-----------------------------------------------------  F I R M W A R E 
        private void FirmwareAvailableButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubFWUpdateAvailableToastText");
            // The firmware toasts substitute "NAME" and pass true, like the motion alerts.
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        private void FirmwareNewUpdateButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateToastText");
            global::Common.Utils.Utils.ShowToast(string.Format(message, "NAME"), true);
        }

        private async void FirmwareUpdateFailedButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // The dock's firmware failure dialog follows the same pattern as the other dialogs: an
            // awaited helper with two empty callbacks.
            await UsbDockDialogs.ShowFirmwareUpdateFailedError(
                command =>
                {
                },
                command =>
                {
                });
        }

        private void FirmwareUpdateNotAvailableButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            string message = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateNotAvailableText");
            // The "not available" text is shown unformatted with the false flag, like the enable
            // and disable toasts.
            global::Common.Utils.Utils.ShowToast(message, false);
        }
    }
}
