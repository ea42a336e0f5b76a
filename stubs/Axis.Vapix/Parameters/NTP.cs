// Stand-in for the maker's Axis.Vapix device API: names of the NTP parameters (param.cgi).
namespace Axis.Vapix.Parameters.Time
{
    public static class NTP
    {
        public const string Server = "Time.NTP.Server";

        /// <summary>The server a DHCP server handed out.</summary>
        public const string VolatileServer = "Time.NTP.VolatileServer";
    }
}
