// Stand-in for the maker's Axis.Core logging library: a logger of one class, handed on to log4net.
namespace Axis.Core.Logging
{
    using Axis.Core.Contracts;

    public interface ILog
    {
        void Trace(string message, params object[] args);

        void Trace(object message);

        /// <summary>Logs the calling method's name.</summary>
        void Debug();

        void Debug(string message, params object[] args);

        void Info(string message, params object[] args);

        void Warn(string message, params object[] args);

        void Error(string message, params object[] args);
    }

    internal sealed class ClassLog : ILog
    {
        private readonly log4net.ILog logger;

        public ClassLog(string name)
        {
            logger = log4net.LogManager.GetLogger(name);
        }

        public void Trace(string message, params object[] args) => logger.Debug(Asserter.Format(message, args));

        public void Trace(object message) => logger.Debug(message);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Debug() => logger.Debug(new System.Diagnostics.StackFrame(1).GetMethod()?.Name);

        public void Debug(string message, params object[] args) => logger.Debug(Asserter.Format(message, args));

        public void Info(string message, params object[] args) => logger.Info(Asserter.Format(message, args));

        public void Warn(string message, params object[] args) => logger.Warn(Asserter.Format(message, args));

        public void Error(string message, params object[] args) => logger.Error(Asserter.Format(message, args));
    }
}
