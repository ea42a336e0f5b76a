/*
 * Merges the per-device log-in results into a single LogInAttemptResult.
 */
using System.Collections.Generic;

namespace CameraCompanion.LogIn.Private
{
    internal interface IResultMerger
    {
        LogInAttemptResult GetMergedLogInAttemptResult(IEnumerable<DeviceLogInResult> logInResults);
    }
}
