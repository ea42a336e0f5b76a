// Stand-in for the maker's Axis.Core task extensions: the faulted task handed to FailOnFaultedTask.
namespace System.Threading.Tasks
{
    public class FailOnFaultedTaskEventArgs : EventArgs
    {
        public FailOnFaultedTaskEventArgs(Task faultedTask)
        {
            FaultedTask = faultedTask;
        }

        public Task FaultedTask { get; }
    }
}
