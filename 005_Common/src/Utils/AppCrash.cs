/*
 * Shows crash dialogs. MailTo offers to open a mail client with the crash log placed in the
 * message body, and PrintLog shows the log text in a plain dialog.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.System;
using System.Net.NetworkInformation;
using Windows.UI.Popups;

namespace Common.Utils
{
    public class AppCrash
    {
        public static async Task Report(UnhandledExceptionEventArgs ex)
        {
        }

        private static void MailTo(string crashLog)
        {
            MessageDialog message = new MessageDialog("We're sorry but the app crashed. Please help us to fix the issue by sending the crash report. Thank you for your understanding.", "Guru meditation");
            message.Commands.Add(new UICommand("send mail", new UICommandInvokedHandler((command) => { SendMail(crashLog); })));
            message.Commands.Add(new UICommand("cancel", new UICommandInvokedHandler((command) => { return; })));
            // ShowAsync is not awaited, so MailTo returns before the user picks a command;
            // SendMail then runs from the "send mail" handler.
            message.ShowAsync();
        }

        private static async void SendMail(string crashLog)
        {
            // The crash log is appended to the mailto query exactly as given.
            Uri mailto = new Uri("mailto:crashreports@mailhost.example?subject=CRASHLOG&body=" + crashLog);
            await Launcher.LaunchUriAsync(mailto);
        }

        private static async Task PrintLog(string crashLog)
        {
            var message = new MessageDialog(crashLog);
            await message.ShowAsync();
        }

    }
}
