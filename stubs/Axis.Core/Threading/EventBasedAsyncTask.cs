// Stand-in for the maker's Axis.Core library: a task completion source whose waiters continue
// on their own threads, not inside the call that completes it.
namespace Axis.Core.Threading
{
    using System.Threading.Tasks;

    public class EventBasedAsyncTask<T> : TaskCompletionSource<T>
    {
        public EventBasedAsyncTask()
            : base(TaskCreationOptions.RunContinuationsAsynchronously)
        {
        }
    }
}
