// Stand-in for the maker's Axis.Core logging library: a log context around an asynchronous operation.
namespace Axis.Core.Logging
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using log4net;

    public static partial class Log
    {
        private static int contextCounter;

        /// <summary>
        /// Runs the operation with its own context id pushed on log4net's logical thread context, so
        /// every line it logs, on whatever thread it continues, carries the same id.
        /// </summary>
        public static async Task<T> Context<T>(Func<Task<T>> operation)
        {
            var id = Interlocked.Increment(ref contextCounter).ToString(System.Globalization.CultureInfo.InvariantCulture);
            using (LogicalThreadContext.Stacks["NDC"].Push(id))
            {
                return await operation().ConfigureAwait(false);
            }
        }
    }
}
