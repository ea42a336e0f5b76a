// Stand-in for the maker's Axis.Core logging library: a log context around an asynchronous operation without a result.
namespace Axis.Core.Logging
{
    using System;
    using System.Threading.Tasks;

    public static partial class Log
    {
        public static Task Context(Func<Task> operation)
        {
            return Context(async () =>
            {
                await operation().ConfigureAwait(false);
                return true;
            });
        }
    }
}
