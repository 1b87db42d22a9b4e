// Stand-in for the platform's UI thread: Windows.UI.Core (CoreDispatcher, CoreWindow) and
// Windows.ApplicationModel.Core (CoreApplication). One UI thread runs the queued work in order, with a
// SynchronizationContext so that awaits on it come back to it, as on the phone.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Idle = -2,
        Low = -1,
        Normal = 0,
        High = 1,
    }

    public sealed class CoreDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private int _pending;

        internal CoreDispatcher()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool HasThreadAccess => Thread.CurrentThread == _thread;

        /// <summary>The exception that ended a piece of UI work, as the phone's unhandled-exception handler would see it.</summary>
        internal static event Action<Exception> UnhandledException;

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext(this));
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    if (UnhandledException == null) Console.Error.WriteLine(ex);
                    else UnhandledException(ex);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        internal void Post(Action work)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(work);
        }

        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                try
                {
                    agileCallback();
                }
                finally
                {
                    done.TrySetResult(true);
                }
            });
            return AsyncAction.FromTask(done.Task);
        }

        /// <summary>Runs work on the UI thread and waits for it (the typed commands' way in).</summary>
        internal void Invoke(Action work)
        {
            if (HasThreadAccess)
            {
                work();
                return;
            }
            var done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                try
                {
                    work();
                    done.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the UI thread has run all the work queued so far and what that work queued in turn.</summary>
        internal void WaitIdle(TimeSpan settle)
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(30);
            while (DateTime.UtcNow < deadline)
            {
                while (Volatile.Read(ref _pending) > 0 && DateTime.UtcNow < deadline) Thread.Sleep(5);
                Thread.Sleep(settle);
                if (Volatile.Read(ref _pending) == 0) return;
            }
        }

        private sealed class DispatcherContext : SynchronizationContext
        {
            private readonly CoreDispatcher _dispatcher;

            public DispatcherContext(CoreDispatcher dispatcher)
            {
                _dispatcher = dispatcher;
            }

            public override void Post(SendOrPostCallback d, object state) => _dispatcher.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _dispatcher.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public sealed class CoreWindow
    {
        internal CoreWindow()
        {
            Dispatcher = new CoreDispatcher();
        }

        public CoreDispatcher Dispatcher { get; }
    }
}

namespace Windows.ApplicationModel.Core
{
    using Windows.UI.Core;

    public sealed class CoreApplicationView
    {
        internal CoreApplicationView()
        {
            CoreWindow = new CoreWindow();
        }

        public CoreWindow CoreWindow { get; }
    }

    public static class CoreApplication
    {
        private static readonly Lazy<CoreApplicationView> View = new Lazy<CoreApplicationView>(() => new CoreApplicationView());

        /// <summary>The app's one view and its UI thread, made on first use.</summary>
        public static CoreApplicationView MainView => View.Value;
    }
}
