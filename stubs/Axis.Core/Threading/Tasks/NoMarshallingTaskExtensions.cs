// Stand-in for the maker's Axis.Core task extensions: awaits a task without coming back to the
// caller's synchronization context (ConfigureAwait(false)).
namespace System.Threading.Tasks
{
    using System.Runtime.CompilerServices;

    public static class NoMarshallingTaskExtensions
    {
        public static ConfiguredTaskAwaitable NoMarshalling(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> NoMarshalling<T>(this Task<T> task) => task.ConfigureAwait(false);
    }
}
