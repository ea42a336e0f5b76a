// Stand-in for the maker's Axis.Core logging library: a named log context around an asynchronous operation.
namespace Axis.Core.Logging
{
    using System;
    using System.Threading.Tasks;
    using log4net;

    public static partial class Log
    {
        /// <summary>
        /// Runs the operation with the given name (a device serial number, say) pushed on log4net's
        /// logical thread context, so every line it logs carries the name.
        /// </summary>
        public static async Task<T> Context<T>(string name, Func<Task<T>> operation)
        {
            using (LogicalThreadContext.Stacks["NDC"].Push(name))
            {
                return await operation().ConfigureAwait(false);
            }
        }
    }
}
