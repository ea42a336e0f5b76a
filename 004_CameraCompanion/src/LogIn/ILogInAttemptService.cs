using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LogIn
{
    /// <summary>
    /// Service responsible for logging in with a combination of saved passwords and a password from the user.
    /// </summary>
    internal interface ILogInAttemptService
    {
        /// <summary>
        /// Log in to all sites and devices.
        /// </summary>
        /// <param name="password">The password to use in logging in to all devices.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>The session to use from this point on.</returns>
        Task<LogInAttemptResult> PerformLogInAsync(string password, CancellationToken ct);
    }
}
