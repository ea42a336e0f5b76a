// Stands in for Axis.Core.Logging.Log.Context(Func<T>) of the maker's logging library: runs a synchronous operation inside a fresh log context.
namespace Axis.Core.Logging
{
    using System;
    using System.Threading;
    using log4net;

    public static partial class Log
    {
        public static T Context<T>(Func<T> operation)
        {
            var id = Interlocked.Increment(ref contextCounter).ToString(System.Globalization.CultureInfo.InvariantCulture);
            using (LogicalThreadContext.Stacks["NDC"].Push(id))
            {
                return operation();
            }
        }
    }
}
