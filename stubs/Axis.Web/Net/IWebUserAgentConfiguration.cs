// Stand-in for the maker's Axis.Web library: the user agent web requests send (Common implements it).
namespace Axis.Web.Net
{
    public interface IWebUserAgentConfiguration
    {
        string GetUserAgent();
    }
}
