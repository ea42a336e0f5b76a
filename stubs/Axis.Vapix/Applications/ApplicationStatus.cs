// Stand-in for the maker's Axis.Vapix device API: the run state of an installed application.
namespace Axis.Vapix.Applications
{
    public enum ApplicationStatus
    {
        Unknown,
        Running,
        Stopped,
        NotInstalled,
        LicenseError,
        NotRunning,
    }
}
