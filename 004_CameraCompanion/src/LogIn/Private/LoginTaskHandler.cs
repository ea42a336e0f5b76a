/*
 * Waits on a set of login tasks that are already running and merges their outcomes into one login
 * result. Tasks are awaited in the order they complete, until one reports an Ok login on a
 * connectable device or none are left. Any unfinished tasks are not awaited. The collected results
 * are then reduced by precedence: a cancelled token first, then any Ok login with the highest
 * access level seen, then any invalid credentials, then all devices unreachable, and otherwise
 * Canceled.
 */
using Axis.Core.Logging;
using CameraCompanion.Sites.Access.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace CameraCompanion.LogIn.Private
{
    internal class LoginTaskHandler : ILogInTaskHandler
    {
        /// <inheritdoc/>
        public async Task<LogInAttemptResult> TryLogInUntilFirstSuccessOrAllFailedAsync(IEnumerable<Task<DeviceLogInResultBase>> startedTasks,
                                                                                        CancellationToken ct)
        {
            Parameter.RequiresNotNull(startedTasks, nameof(startedTasks));

            // Copied to a list so that finished tasks can be removed. The loop body runs before
            // its condition, so an empty sequence makes the first WhenAny throw ArgumentException.
            var loginTasks = startedTasks.ToList();
            var loginResults = new List<DeviceLogInResultBase>();
            var hasLoggedIn = false;

            do
            {
                var finishedTask = await Task.WhenAny(loginTasks);

                // Awaiting the finished task unwraps its result, or rethrows its exception and
                // ends the whole attempt.
                var results = await finishedTask;

                // Only an Ok connectable result ends the loop early, so a first InvalidCredentials
                // result is kept and the loop waits for the next task.
                if (results is ConnectableDeviceLogInResult connectableDevice)
                {
                    Log.Info("Login on first device successful.");
                    hasLoggedIn = connectableDevice.LogInResult == LogInResultForDevice.Ok;
                }

                loginResults.Add(results);
                loginTasks.Remove(finishedTask);
            }
            while (!hasLoggedIn && loginTasks.Any());

            // The remaining tasks are combined and handed to FailOnFaulted without being awaited,
            // so this method returns without waiting for them.
            Task.WhenAll(loginTasks).FailOnFaulted();

            // The merge sees only results from tasks that finished before the loop stopped.
            return GetMergedLogInAttemptResult(loginResults, ct);
        }

        private static LogInAttemptResult GetMergedLogInAttemptResult(IEnumerable<DeviceLogInResultBase> logInResults, CancellationToken ct)
        {
            var loginIds = logInResults.OfType<ConnectableDeviceLogInResult>();

            // Cancellation takes precedence even over an Ok result that has already been
            // collected.
            if (ct.IsCancellationRequested)
            {
                return new LogInAttemptResult(LogInResult.Canceled);
            }

            if (loginIds.Any(result => result.LogInResult == LogInResultForDevice.Ok))
            {
                return new LogInAttemptResult(LogInResult.Ok, GetHighestUserAccessLevel(loginIds));
            }

            if (loginIds.Any(result => result.LogInResult == LogInResultForDevice.InvalidCredentials))
            {
                return new LogInAttemptResult(LogInResult.InvalidCredentials);
            }

            // Reached only when no connectable result was Ok or InvalidCredentials, and any other
            // mix of result types falls through to Canceled.
            if (logInResults.All(result => result is NoContactDeviceLogInResult))
            {
                return new LogInAttemptResult(LogInResult.NoContact);
            }

            return new LogInAttemptResult(LogInResult.Canceled);
        }

        /// <summary>
        /// Administrator outranks Operator, which outranks Viewer. For example, Viewer and Operator
        /// results give Operator, and any other level yields Viewer.
        /// </summary>
        private static UserAccessLevel GetHighestUserAccessLevel(IEnumerable<ConnectableDeviceLogInResult> results)
        {
            if (results.Any(result => result.UserAccessLevel == UserAccessLevel.Administrator))
            {
                return UserAccessLevel.Administrator;
            }

            if (results.Any(result => result.UserAccessLevel == UserAccessLevel.Operator))
            {
                return UserAccessLevel.Operator;
            }

            return UserAccessLevel.Viewer;
        }
    }
}
