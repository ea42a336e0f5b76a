// Stand-in for the maker's Axis.Core logging library: a logger named after the calling class, and the bare Debug() trace of the calling method.
namespace Axis.Core.Logging
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    public static partial class Log
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog Create() => new ClassLog(new StackFrame(1).GetMethod()?.DeclaringType?.FullName ?? "Axis");

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Debug()
        {
            var method = new StackFrame(1).GetMethod();
            Logger.Debug(method?.DeclaringType?.Name + "." + method?.Name);
        }
    }
}
