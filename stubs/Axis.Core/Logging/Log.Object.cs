// Stand-in for the maker's Axis.Core logging library: debug calls that log any value (status codes, exceptions).
namespace Axis.Core.Logging
{
    public static partial class Log
    {
        public static void Debug(object message) => Logger.Debug(message);
    }
}
