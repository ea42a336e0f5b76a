// Stand-in for the maker's Axis.Vapix device API: the NTP parameter names as some callers spell
// them (Parameters.Time.NTP.Server), the same names as the top-level NTP class.
namespace Axis.Vapix.Parameters.Time
{
    public static partial class Time
    {
        public static class NTP
        {
            public const string Server = "Time.NTP.Server";

            public const string VolatileServer = "Time.NTP.VolatileServer";
        }
    }
}
