// Stand-in for the maker's Axis.Vapix device API: the answer to start, stop or remove of an
// application. The program names the values of two versions of this API; the alias names stand for the same answers.
namespace Axis.Vapix.Applications
{
    public enum ApplicationControlResult
    {
        Ok,
        Success = Ok,
        Successful = Ok,
        NotFound,
        ApplicationNotFound = NotFound,
        ApplicationAlreadyRunning,
        OkWasAlreadyStarted = ApplicationAlreadyRunning,
        ApplicationNotRunning,
        OkWasStopped = ApplicationNotRunning,
        CouldNotStartApplication,
        Starting,
        NotSupported,
        Failure,
        UnspecifiedError = Failure,
    }
}
