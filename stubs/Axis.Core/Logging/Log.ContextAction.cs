// Stand-in for the maker's Axis.Core logging library: a log context around a synchronous operation.
namespace Axis.Core.Logging
{
    using System;
    using System.Globalization;
    using System.Threading;
    using log4net;

    public static partial class Log
    {
        public static void Context(Action operation)
        {
            var id = Interlocked.Increment(ref contextCounter).ToString(CultureInfo.InvariantCulture);
            using (LogicalThreadContext.Stacks["NDC"].Push(id))
            {
                operation();
            }
        }
    }
}
