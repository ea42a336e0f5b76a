// Stand-in for the maker's Axis.Core logging library: a log context around a synchronous operation, with or without a result.
namespace Axis.Core.Logging
{
    using System;
    using System.Threading;
    using log4net;

    public static partial class Log
    {
        public static void Context(Action operation)
        {
            Context(() =>
            {
                operation();
                return true;
            });
        }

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
