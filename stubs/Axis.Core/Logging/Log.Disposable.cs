// Stand-in for the maker's Axis.Core logging library: exception-first warnings, formattable messages and a disposable context.
namespace Axis.Core.Logging
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Axis.Core.Contracts;
    using log4net;

    public static partial class Log
    {
        private static int disposableContextCounter;

        public static void Warn(Exception exception, string message, params object[] args) => Logger.Warn(Asserter.Format(message, args), exception);

        public static void Info(FormattableString message) => Logger.Info(message.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Pushes the name (or, without one, a fresh id) on log4net's logical thread context until disposed.
        /// </summary>
        public static IDisposable CreateDisposableContext(string name) =>
            LogicalThreadContext.Stacks["NDC"].Push(name ?? "c" + Interlocked.Increment(ref disposableContextCounter).ToString(CultureInfo.InvariantCulture));
    }
}
