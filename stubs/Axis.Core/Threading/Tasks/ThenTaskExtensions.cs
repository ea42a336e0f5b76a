// Stand-in for the maker's Axis.Core typed task extensions: task.Then(f) maps a task's result;
// typedTask.Catch().Exception<T>(handler) gives a task whose result is the handler's when the task fails with a T.
namespace System
{
    using System.Threading.Tasks;

    public static partial class ThenTaskExtensions
    {
        public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, TResult> continuation)
        {
            return continuation(await task.ConfigureAwait(false));
        }

        public static TaskCatch<T> Catch<T>(this Task<T> task)
        {
            return new TaskCatch<T>(task);
        }
    }

    public class TaskCatch<T> : TaskCatch
    {
        private readonly Task<T> task;

        public TaskCatch(Task<T> task)
            : base(task)
        {
            this.task = task;
        }

        public async Task<T> Exception<TException>(Func<TException, Task<T>> handler)
            where TException : Exception
        {
            try
            {
                return await task.ConfigureAwait(false);
            }
            catch (TException e)
            {
                return await handler(e).ConfigureAwait(false);
            }
        }
    }
}
