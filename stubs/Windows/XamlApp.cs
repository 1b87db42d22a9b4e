// Stand-in for the platform's app model around the XAML app: activation (Windows.ApplicationModel.Activation, and
// Windows.Media.SpeechRecognition's result that a voice activation carries), suspension (Windows.ApplicationModel's
// SuspendingEventArgs), the window's visibility (Windows.UI.Core.VisibilityChangedEventArgs), the phone's status bar
// (Windows.UI.ViewManagement) and hardware back button (Windows.Phone.UI.Input). The phone's start stand-in
// (XamlPhone.cs) makes these from the command line and the typed commands.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.ApplicationModel.Activation
{
    public enum ActivationKind
    {
        Launch = 0,
        Protocol = 4,
        VoiceCommand = 16,
    }

    public interface IActivatedEventArgs
    {
        ActivationKind Kind { get; }
    }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        internal LaunchActivatedEventArgs(string tileId, string arguments)
        {
            TileId = tileId;
            Arguments = arguments;
        }

        public ActivationKind Kind => ActivationKind.Launch;

        public string TileId { get; }

        public string Arguments { get; }
    }

    public sealed class ProtocolActivatedEventArgs : IActivatedEventArgs
    {
        internal ProtocolActivatedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public ActivationKind Kind => ActivationKind.Protocol;

        public Uri Uri { get; }
    }

    public sealed class VoiceCommandActivatedEventArgs : IActivatedEventArgs
    {
        internal VoiceCommandActivatedEventArgs(global::Windows.Media.SpeechRecognition.SpeechRecognitionResult result)
        {
            Result = result;
        }

        public ActivationKind Kind => ActivationKind.VoiceCommand;

        public global::Windows.Media.SpeechRecognition.SpeechRecognitionResult Result { get; }
    }
}

namespace Windows.Media.SpeechRecognition
{
    public sealed class SpeechRecognitionSemanticInterpretation
    {
        internal SpeechRecognitionSemanticInterpretation(IReadOnlyDictionary<string, IReadOnlyList<string>> properties)
        {
            Properties = properties;
        }

        public IReadOnlyDictionary<string, IReadOnlyList<string>> Properties { get; }
    }

    public sealed class SpeechRecognitionResult
    {
        internal SpeechRecognitionResult(IReadOnlyList<string> rulePath, SpeechRecognitionSemanticInterpretation semanticInterpretation)
        {
            RulePath = rulePath;
            SemanticInterpretation = semanticInterpretation;
        }

        public IReadOnlyList<string> RulePath { get; }

        public SpeechRecognitionSemanticInterpretation SemanticInterpretation { get; }
    }
}

namespace Windows.ApplicationModel
{
    /// <summary>Holds the suspension until Complete is called.</summary>
    public sealed class SuspendingDeferral
    {
        private readonly Action _complete;
        private int _done;

        internal SuspendingDeferral(Action complete)
        {
            _complete = complete;
        }

        public void Complete()
        {
            if (Interlocked.Exchange(ref _done, 1) == 0) _complete();
        }
    }

    public sealed class SuspendingOperation
    {
        private readonly object _lock = new object();
        private int _open;
        private readonly TaskCompletionSource<bool> _allDone = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        internal SuspendingOperation()
        {
        }

        public SuspendingDeferral GetDeferral()
        {
            lock (_lock) _open++;
            return new SuspendingDeferral(() =>
            {
                lock (_lock)
                {
                    _open--;
                    if (_open == 0 && _handlersDone) _allDone.TrySetResult(true);
                }
            });
        }

        private bool _handlersDone;

        /// <summary>Done once the handlers have run and every deferral taken has completed.</summary>
        internal Task Done
        {
            get
            {
                lock (_lock)
                {
                    _handlersDone = true;
                    if (_open == 0) _allDone.TrySetResult(true);
                }
                return _allDone.Task;
            }
        }
    }

    public sealed class SuspendingEventArgs
    {
        internal SuspendingEventArgs(SuspendingOperation operation)
        {
            SuspendingOperation = operation;
        }

        public SuspendingOperation SuspendingOperation { get; }
    }
}

namespace Windows.UI.Core
{
    public sealed class VisibilityChangedEventArgs
    {
        internal VisibilityChangedEventArgs(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }
}

namespace Windows.UI.ViewManagement
{
    /// <summary>The phone's status bar above the app: shown or hidden, nothing else.</summary>
    public sealed class StatusBar
    {
        private static readonly StatusBar Instance = new StatusBar();

        private StatusBar()
        {
        }

        public static StatusBar GetForCurrentView() => Instance;

        /// <summary>
        /// This completes at once and changes nothing, while on the phone ShowAsync brings the
        /// status bar into view.
        /// </summary>
        public IAsyncAction ShowAsync() => AsyncAction.Done();
    }
}

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        internal BackPressedEventArgs()
        {
        }

        public bool Handled { get; set; }
    }

    /// <summary>The phone's hardware buttons: the typed command `back` presses the back button.</summary>
    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        /// <summary>Presses the back button: true where a handler handled it.</summary>
        internal static bool PressBack()
        {
            var args = new BackPressedEventArgs();
            BackPressed?.Invoke(null, args);
            return args.Handled;
        }

        internal static void Reset()
        {
            BackPressed = null;
        }
    }
}
