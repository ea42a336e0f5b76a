// Stand-in for the maker's Axis.Core task extensions: task.Catch().Exception<T>(handler) gives a task
// that ends well when the task ends well or fails with a T (after the handler ran); any other
// failure passes on. In namespace System: its callers import System, not always System.Threading.Tasks.
namespace System
{
    using System.Threading.Tasks;

    public static class CatchTaskExtensions
    {
        public static TaskCatch Catch(this Task task)
        {
            return new TaskCatch(task);
        }
    }

    public partial class TaskCatch
    {
        private readonly Task task;

        public TaskCatch(Task task)
        {
            this.task = task;
        }

        public async Task Exception<TException>(Action<TException> handler)
            where TException : Exception
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (TException e)
            {
                handler(e);
            }
        }
    }
}
