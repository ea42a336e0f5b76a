// Stand-in for the maker's Axis.Core logging library: a disposable context without a name (a fresh id).
namespace Axis.Core.Logging
{
    using System;

    public static partial class Log
    {
        public static IDisposable CreateDisposableContext() => CreateDisposableContext(null);
    }
}
