// Stand-in for the maker's Axis.Core exception helper: throws an exception again keeping its original stack trace.
namespace Axis.Core
{
    using System;
    using System.Runtime.ExceptionServices;

    public static class ExceptionRethrowExtensions
    {
        public static void Rethrow(this Exception exception) => ExceptionDispatchInfo.Capture(exception).Throw();
    }
}
