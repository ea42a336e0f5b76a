// Stand-in for the maker's Axis.Vapix parameter names of the HTTPS group (param.cgi).
namespace Axis.Vapix.Parameters
{
    public static class HTTPS
    {
        public const string Port = "HTTPS.Port";
    }
}
