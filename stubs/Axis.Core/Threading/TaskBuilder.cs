// Stand-in for the maker's Axis.Core threading library: ready-made tasks.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Axis.Core.Threading
{
    public static class TaskBuilder
    {
        public static Task FromIsCompleted() => Task.FromResult(true);

        public static Task<T> FromResult<T>(T result) => Task.FromResult(result);

        public static Task<T> FromException<T>(Exception exception)
        {
            var source = new TaskCompletionSource<T>();
            source.SetException(exception);
            return source.Task;
        }

        public static Task<T> FromIsCanceled<T>()
        {
            var source = new TaskCompletionSource<T>();
            source.SetCanceled();
            return source.Task;
        }

        public static Task Delay(TimeSpan delay) => Task.Delay(delay);

        public static Task Delay(TimeSpan delay, CancellationToken ct) => Task.Delay(delay, ct);

        public static Task Delay(int milliseconds) => Task.Delay(milliseconds);

        public static Task Delay(int milliseconds, CancellationToken ct) => Task.Delay(milliseconds, ct);
    }
}
