using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.LogIn.Private
{
    /// <summary>
    /// Runs the started log-in tasks and stops at the first success or when all fail.
    /// </summary>
    internal interface ILogInTaskHandler
    {
        /// <summary>
        /// Start the log in tasks. Monitor them for events and react accordingly.
        /// Tasks will be monitored until a first success or all has failed.
        /// </summary>
        /// <param name="startedTasks">The tasks to monitor. They are already started.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A list of device connections and their sessions to use going forwards for the logged in sites and corresponding devices.</returns>
        Task<LogInAttemptResult> TryLogInUntilFirstSuccessOrAllFailedAsync(IEnumerable<Task<DeviceLogInResultBase>> startedTasks, CancellationToken ct);
    }
}
