// Stand-in for the maker's Axis.Vapix device API: the user group a request is made as, or a device account belongs to.
namespace Axis.Vapix
{
    public enum UserGroup
    {
        Unset = 0,
        Undefined = Unset,
        Unknown = Unset,
        None = Unset,
        AnonymousOrCurrent,
        Viewer,
        User = Viewer,
        Operator,
        Admin,
        Administrator = Admin,
        Administrators = Admin,
        Root,
    }
}
