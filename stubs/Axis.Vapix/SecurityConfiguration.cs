// Stand-in for the maker's Axis.Vapix library: process-wide security choices of the device client.
// The simulated devices answer without HTTP, so nothing here reads the flag yet.
namespace Axis.Vapix
{
    public static class SecurityConfiguration
    {
        /// <summary>
        /// When true, credentials go to devices only through digest authentication, never basic.
        /// </summary>
        public static bool RequireDigestAuthentication { get; set; }
    }
}
