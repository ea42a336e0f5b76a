// Stand-in for the maker's Axis.Web account library: the account details of a signed-in user.
namespace Axis.Web.Account
{
    public class UserInfo
    {
        public UserInfo(string email, string firstName, string lastName)
        {
            Email = email;
            FirstName = firstName;
            LastName = lastName;
        }

        public string Email { get; }

        public string FirstName { get; }

        public string LastName { get; }
    }
}
