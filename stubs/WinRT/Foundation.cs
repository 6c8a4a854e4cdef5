// Stand-in for the Windows API (Windows.Foundation and the System extensions that await it), not the real
// Windows Runtime: asynchronous operations are .NET tasks; cancellation and progress reach the work that runs them.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    public enum AsyncStatus { Started, Completed, Canceled, Error }
    public delegate void AsyncActionCompletedHandler(IAsyncAction asyncInfo, AsyncStatus asyncStatus);
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncInfo
    {
        AsyncStatus Status { get; }
        void Cancel();
    }

    public interface IAsyncAction : IAsyncInfo
    {
        AsyncActionCompletedHandler Completed { get; set; }
        void GetResults();
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
        TResult GetResults();
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
        TResult GetResults();
    }

    /// <summary>An operation run by a task; its work sees the cancellation and the progress sink.</summary>
    public class AsyncOperation<TResult, TProgress> : IAsyncAction, IAsyncOperation<TResult>, IAsyncOperationWithProgress<TResult, TProgress>
    {
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        readonly Lazy<Task<TResult>> task;
        internal IProgress<TProgress> progress;
        AsyncActionCompletedHandler completed;

        public AsyncOperation(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> work, bool startNow = true)
        {
            task = new Lazy<Task<TResult>>(() => Canceled(work(cts.Token, new Progress<TProgress>(p => progress?.Report(p)))));
            if (startNow) { var t = task.Value; }
        }

        public Task<TResult> Task => task.Value;

        /// <summary>A canceled operation ends with a TaskCanceledException, as awaiting a Windows operation shows.</summary>
        static async Task<TResult> Canceled(Task<TResult> work)
        {
            try { return await work.ConfigureAwait(false); }
            catch (OperationCanceledException e) when (!(e is TaskCanceledException))
            { throw new TaskCanceledException("The operation was canceled.", e); }
        }

        /// <summary>Awaiting the concrete operation (e.g. DataWriter.StoreAsync()) awaits its result.</summary>
        public TaskAwaiter<TResult> GetAwaiter() => Task.GetAwaiter();

        public AsyncStatus Status => !Task.IsCompleted ? AsyncStatus.Started
            : Task.IsCanceled ? AsyncStatus.Canceled : Task.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed;

        public void Cancel() => cts.Cancel();

        /// <summary>
        /// Windows does not allow GetResults on an operation that has not completed and reports an
        /// illegal method call. This stub instead blocks the caller until the task ends, then
        /// returns its result or throws its exception.
        /// </summary>
        public TResult GetResults() => Task.GetAwaiter().GetResult();
        void IAsyncAction.GetResults() => Task.GetAwaiter().GetResult();

        public AsyncActionCompletedHandler Completed
        {
            get => completed;
            // Windows lets Completed be set only once and throws on a second assignment. This stub
            // accepts every assignment and adds a continuation for each one, so every handler ever
            // set is called when the task ends, not only the last one.
            set { completed = value; Task.ContinueWith(_ => value?.Invoke(this, Status), TaskScheduler.Default); }
        }

        internal Task<TResult> Start(CancellationToken token, IProgress<TProgress> sink)
        {
            progress = sink;
            if (token.CanBeCanceled) token.Register(cts.Cancel);
            return Task;
        }

        public static AsyncOperation<TResult, TProgress> FromResult(TResult value)
            => new AsyncOperation<TResult, TProgress>((c, p) => global::System.Threading.Tasks.Task.FromResult(value));

        /// <summary>Runs the work at once, on the caller's thread (storage completes synchronously).</summary>
        public static AsyncOperation<TResult, TProgress> Run(Func<TResult> work)
            => new AsyncOperation<TResult, TProgress>((c, p) =>
            {
                try { return global::System.Threading.Tasks.Task.FromResult(work()); }
                catch (Exception e) { return global::System.Threading.Tasks.Task.FromException<TResult>(e); }
            });
    }

    public static class AsyncInfo
    {
        public static IAsyncAction Run(Action work) => AsyncOperation<object, object>.Run(() => { work(); return null; });
        public static IAsyncAction FromTask(Func<CancellationToken, Task> work)
            => new AsyncOperation<object, object>(async (c, p) => { await work(c); return null; });
        public static IAsyncOperation<T> Run<T>(Func<T> work) => AsyncOperation<T, object>.Run(work);
        public static IAsyncOperation<T> FromTask<T>(Func<CancellationToken, Task<T>> work)
            => new AsyncOperation<T, object>((c, p) => work(c));
    }

    public struct Size
    {
        /// <summary>
        /// The Windows projection of Size rejects a negative width or height; this stub stores any
        /// value, negative ones included.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        /// <summary>
        /// Likewise, Rect here takes a negative width or height without throwing, where the Windows
        /// projection rejects it.
        /// </summary>
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        static Task<object> TaskOf(IAsyncAction a) => ((AsyncOperation<object, object>)a).Task;
        static Task<T> TaskOf<T>(IAsyncInfo a) => (Task<T>)a.GetType().GetProperty("Task").GetValue(a);

        public static TaskAwaiter GetAwaiter(this IAsyncAction source) => ((Task)TaskOf<object>(source)).GetAwaiter();
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => TaskOf<TResult>(source).GetAwaiter();
        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
            => ((AsyncOperation<TResult, TProgress>)source).Start(CancellationToken.None, null).GetAwaiter();

        public static Task AsTask(this IAsyncAction source) => TaskOf<object>(source);
        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            if (cancellationToken.CanBeCanceled) cancellationToken.Register(source.Cancel);
            return TaskOf<object>(source);
        }
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => TaskOf<TResult>(source);
        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source,
            CancellationToken cancellationToken, IProgress<TProgress> progress)
            => ((AsyncOperation<TResult, TProgress>)source).Start(cancellationToken, progress);
    }
}
