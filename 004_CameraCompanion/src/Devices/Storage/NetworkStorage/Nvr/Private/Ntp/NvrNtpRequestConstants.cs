/*
 * CGI paths and query parameter names for NVR NTP configuration requests.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal static class NvrNtpRequestConstants
    {
        /// <summary>
        /// The set and get paths differ only in the verb before ntpconfig.cgi.
        /// </summary>
        public const string SetNtpCgiPath = "/axis-cgi/nvr/network/setntpconfig.cgi";
        public const string GetNtpCgiPath = "/axis-cgi/nvr/network/getntpconfig.cgi";
        public const string UseNtp = "usentp";
        public const string NtpAddress = "ntpaddr";
        public const string NtpProvidedByDhcpShouldBeUsed = "ntpaddrdhcp";
    }
}
