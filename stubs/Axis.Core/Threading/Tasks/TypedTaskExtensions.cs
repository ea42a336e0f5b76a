// Stand-in for the maker's Axis.Core task extensions: an untyped task seen as a task with a (null) result.
namespace System.Threading.Tasks
{
    public static class TypedTaskExtensions
    {
        public static async Task<object> TypedTaskFromTask(this Task task)
        {
            await task.ConfigureAwait(false);
            return null;
        }
    }
}
