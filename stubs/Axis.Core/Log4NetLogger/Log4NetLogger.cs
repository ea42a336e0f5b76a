// Stand-in for the maker's Axis.Log4NetLogger library: the logger the maker's Log hands on to
// log4net (here Axis.Core.Logging.Log itself writes to log4net); Program only names it.
namespace Axis.Log4NetLogger
{
    public sealed class Log4NetLogger
    {
    }
}
