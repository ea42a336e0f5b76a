// Stand-in for the maker's Axis.Core logging library: log calls that take an object (e.g. an exception).
namespace Axis.Core.Logging
{
    public static partial class Log
    {
        public static void Debug(object message) => Logger.Debug(message);
    }
}
