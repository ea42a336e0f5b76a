// Stand-in for the maker's Axis.Web library: address helpers.
namespace Axis.Web
{
    using System.Collections.Specialized;

    public interface IUrlService
    {
        NameValueCollection ParseQueryString(string url);
    }
}
