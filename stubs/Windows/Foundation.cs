// Stand-in for the platform's Windows.Foundation async types and geometry, and the
// System.WindowsRuntimeSystemExtensions that make them awaitable (AsTask, GetAwaiter).
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    /// <summary>
    /// The async interfaces here expose only AsTaskCore, with none of the platform's Status,
    /// Cancel, Completed or GetResults members, so an operation can only be awaited or turned into
    /// a Task.
    /// </summary>
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncInfo
    {
    }

    public interface IAsyncAction : IAsyncInfo
    {
        Task AsTaskCore();
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        Task<TResult> AsTaskCore();
    }

    /// <summary>An IAsyncOperation/IAsyncAction over a Task.</summary>
    public sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>, IAsyncAction
    {
        private readonly Task<TResult> _task;

        public AsyncOperation(Task<TResult> task)
        {
            _task = task;
        }

        public Task<TResult> AsTaskCore() => _task;

        Task IAsyncAction.AsTaskCore() => _task;

        public static AsyncOperation<TResult> Run(Func<Task<TResult>> work) => new AsyncOperation<TResult>(Task.Run(work));

        public static AsyncOperation<TResult> FromResult(TResult result) => new AsyncOperation<TResult>(Task.FromResult(result));
    }

    public static class AsyncAction
    {
        public static IAsyncAction FromTask(Task task) => new AsyncOperation<bool>(task.ContinueWith(t => { t.GetAwaiter().GetResult(); return true; }, TaskScheduler.Default));

        public static IAsyncAction Done() => AsyncOperation<bool>.FromResult(true);
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> operation) => operation.AsTaskCore();

        /// <summary>
        /// Unlike the platform's AsTask, the token here only ends the wait through WaitAsync; the
        /// operation itself is not cancelled and its work goes on.
        /// </summary>
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> operation, global::System.Threading.CancellationToken cancellationToken) => operation.AsTaskCore().WaitAsync(cancellationToken);

        public static Task AsTask(this IAsyncAction action) => action.AsTaskCore();

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> operation) => operation.AsTaskCore().GetAwaiter();

        public static TaskAwaiter GetAwaiter(this IAsyncAction action) => action.AsTaskCore().GetAwaiter();
    }
}

namespace Windows.Foundation
{
    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace System
{
    using global::Windows.Foundation;

    public static class WindowsRuntimeTaskExtensions
    {
        public static IAsyncAction AsAsyncAction(this Task source) => AsyncAction.FromTask(source);
    }
}

namespace Windows.Foundation.Metadata
{
    /// <summary>Marks the overload that Windows Runtime callers see; nothing reads it here.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DefaultOverloadAttribute : Attribute
    {
    }
}
