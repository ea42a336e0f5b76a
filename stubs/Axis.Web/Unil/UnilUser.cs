// Stand-in for the maker's Axis.Web cloud-user library: a device's cloud user.
namespace Axis.Web.Unil
{
    public class UnilUser
    {
        public UnilUser(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; }
    }
}
