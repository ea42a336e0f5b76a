// Stand-in for the maker's Axis.Vapix device API: the primary group of a device account.
namespace Axis.Vapix.Users
{
    public enum PrimaryUserGroup
    {
        Undefined,
        Unset,
        None,
        Users,
        Admin,
    }
}
