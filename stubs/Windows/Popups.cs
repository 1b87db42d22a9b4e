// Stand-in for the platform's Windows.UI.Popups message dialog and Windows.ApplicationModel.Resources: a dialog
// prints one line with its commands and waits for the person's answer (the typed command `answer N`, or `back`
// for its cancel command). No string resources ship: every key answers "".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Foundation;

namespace Windows.UI.Popups
{
    /// <summary>
    /// A second dialog may open while one still waits, stacking in OpenDialogs with the newest on
    /// top; on the platform, calling ShowAsync while another message dialog is showing throws an
    /// access-denied error.
    /// </summary>
    public delegate void UICommandInvokedHandler(IUICommand command);

    public interface IUICommand
    {
        string Label { get; set; }

        UICommandInvokedHandler Invoked { get; set; }
    }

    public class UICommand : IUICommand
    {
        public UICommand(string label)
        {
            Label = label;
        }

        public UICommand(string label, UICommandInvokedHandler action)
        {
            Label = label;
            Invoked = action;
        }

        public string Label { get; set; }

        public UICommandInvokedHandler Invoked { get; set; }
    }

    public sealed class MessageDialog : DeviceHub.Stubs.IOpenDialog
    {
        private TaskCompletionSource<IUICommand> _answer;

        public MessageDialog(string content)
        {
            Content = content;
        }

        public MessageDialog(string content, string title)
        {
            Content = content;
            Title = title;
        }

        public string Content { get; set; }

        public string Title { get; set; }

        public IList<IUICommand> Commands { get; } = new List<IUICommand>();

        public uint DefaultCommandIndex { get; set; }

        public uint CancelCommandIndex { get; set; } = uint.MaxValue;

        public IAsyncOperation<IUICommand> ShowAsync()
        {
            _answer = new TaskCompletionSource<IUICommand>();
            var commands = Commands.Count == 0 ? new List<IUICommand> { new UICommand("Close") } : Commands.ToList();
            PhoneRoot.Print("dialog: " + Title + " | " + Content + " " + string.Join(" ", commands.Select((c, i) => "[" + i + "] " + c.Label)));
            OpenDialogs.Open(this);
            return new AsyncOperation<IUICommand>(_answer.Task);
        }

        bool DeviceHub.Stubs.IOpenDialog.Answer(int index)
        {
            var commands = Commands.Count == 0 ? new List<IUICommand> { new UICommand("Close") } : Commands.ToList();
            if (index < 0) index = (int)CancelCommandIndex;
            if (index < 0 || index >= commands.Count) return false;
            var command = commands[index];
            OpenDialogs.Close(this);
            command.Invoked?.Invoke(command);
            _answer.TrySetResult(command);
            return true;
        }
    }
}

namespace DeviceHub.Stubs
{
    /// <summary>A dialog on screen, waiting for `answer N` (or `back`, index -1: its cancel command).</summary>
    public interface IOpenDialog
    {
        bool Answer(int index);
    }

    public static class OpenDialogs
    {
        private static readonly List<IOpenDialog> Dialogs = new List<IOpenDialog>();

        public static void Open(IOpenDialog dialog)
        {
            lock (Dialogs) Dialogs.Add(dialog);
        }

        public static void Close(IOpenDialog dialog)
        {
            lock (Dialogs) Dialogs.Remove(dialog);
        }

        /// <summary>The dialog on top, or null.</summary>
        public static IOpenDialog Top
        {
            get { lock (Dialogs) return Dialogs.LastOrDefault(); }
        }
    }
}

namespace Windows.ApplicationModel.Resources
{
    public sealed class ResourceLoader
    {
        public static ResourceLoader GetForCurrentView() => new ResourceLoader();

        public string GetString(string resource) => string.Empty;
    }
}
