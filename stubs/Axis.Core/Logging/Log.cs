// Stand-in for the maker's Axis.Core logging library: static log calls handed on to log4net.
namespace Axis.Core.Logging
{
    using System;
    using Axis.Core.Contracts;
    using log4net;

    public static partial class Log
    {
        private static readonly log4net.ILog Logger = LogManager.GetLogger("Axis");

        public static void Trace(string message, params object[] args) => Logger.Debug(Asserter.Format(message, args));

        public static void Debug(string message, params object[] args) => Logger.Debug(Asserter.Format(message, args));

        public static void Info(string message, params object[] args) => Logger.Info(Asserter.Format(message, args));

        public static void Warn(string message, params object[] args) => Logger.Warn(Asserter.Format(message, args));

        public static void Warn(object message) => Logger.Warn(message);

        public static void Error(string message, params object[] args) => Logger.Error(Asserter.Format(message, args));

        public static void Fatal(string message, params object[] args) => Logger.Fatal(Asserter.Format(message, args));
    }

    public static class ExceptionExtensions
    {
        public static bool IsNotFatal(this Exception exception) =>
            !(exception is OutOfMemoryException || exception is StackOverflowException ||
              exception is AccessViolationException || exception is System.Threading.ThreadAbortException);
    }
}
