// Stand-in for the maker's logging library: the parameterless Info() call, which logs the
// calling method's name like ILog.Debug().
namespace Axis.Core.Logging
{
    using System.Diagnostics;

    public static class LogInfoExtensions
    {
        public static void Info(this ILog log) => log.Info(new StackFrame(1).GetMethod()?.Name ?? string.Empty);
    }
}
