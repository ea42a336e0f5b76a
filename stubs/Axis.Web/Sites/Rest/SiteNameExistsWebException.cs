// Stand-in for the maker's Axis.Web site web-service library: the service refused a new site
// because the account already has one with that name.
namespace Axis.Web.Sites.Rest
{
    public class SiteNameExistsWebException : AxisWebException
    {
        public SiteNameExistsWebException(string message)
            : base(message)
        {
        }
    }
}
