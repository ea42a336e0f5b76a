// Stand-in for the maker's Axis.Vapix device API: the licence state of an installed application.
namespace Axis.Vapix.Applications
{
    public enum ApplicationLicenseStatus
    {
        None,
        Valid,
        Invalid,
    }
}
