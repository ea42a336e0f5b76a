// Stand-in for the maker's Axis.Vapix device API: the answer to an application upload (alias names as in ApplicationControlResult).
namespace Axis.Vapix.Applications
{
    public enum ApplicationUploadResult
    {
        Ok,
        Success = Ok,
        Successful = Ok,
        Failure,
    }
}
