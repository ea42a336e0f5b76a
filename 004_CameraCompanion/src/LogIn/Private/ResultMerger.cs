/*
 * Folds the per-device log-in results into one attempt result by a fixed precedence: any Canceled
 * wins, then any Ok, then any InvalidCredentials, otherwise NoContact. A successful merge also
 * carries the highest access level seen and the connections of every device that answered Ok.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn.Private
{
    internal class ResultMerger : IResultMerger
    {
        /// <summary>
        /// The sequence is enumerated once per check, so it must yield the same items each time. An
        /// empty sequence falls through to NoContact, and [Ok, Canceled] gives Canceled.
        /// </summary>
        public LogInAttemptResult GetMergedLogInAttemptResult(IEnumerable<DeviceLogInResult> logInResults)
        {
            // If any device login was aborted, abort the login attempt
            if (logInResults.Any(result => result.LogInResult == LogInResultForDevice.Canceled))
            {
                return new LogInAttemptResult(LogInResult.Canceled);
            }

            // If any device login succeeded, accept the login attempt
            if (logInResults.Any(result => result.LogInResult == LogInResultForDevice.Ok))
            {
                return new LogInAttemptResult(LogInResult.Ok, GetHighestUserAccessLevel(logInResults), logInResults.Where(result => result.LogInResult == LogInResultForDevice.Ok).Select(result => result.DeviceConnectionInfo));
            }

            // If any login attempt resulted in invalid credentials, invalid credentials for login
            if (logInResults.Any(result => result.LogInResult == LogInResultForDevice.InvalidCredentials))
            {
                return new LogInAttemptResult(LogInResult.InvalidCredentials);
            }

            // If no one succeeded and non resulted in invalid credentials, well, we just didn't get any reply from anyone
            return new LogInAttemptResult(LogInResult.NoContact);
        }

        /// <summary>
        /// Scans every result, not only the Ok ones, and ranks Administrator over Operator;
        /// anything else, including Unknown, yields Viewer. Example: Operator and Viewer give
        /// Operator.
        /// </summary>
        private static UserAccessLevel GetHighestUserAccessLevel(IEnumerable<DeviceLogInResult> results)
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
