// Stand-in for the maker's Axis.Core task extensions: Canceled without a scheduler runs the action on the default scheduler.
namespace System.Threading.Tasks
{
    public static partial class CanceledTaskExtensions
    {
        public static Task Canceled(this Task task, Action action)
        {
            return task.Canceled(action, TaskScheduler.Default);
        }
    }
}
