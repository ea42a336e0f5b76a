/*
 * Declares an internal source of two durations: an overall timeout and a polling interval for
 * setup readiness.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    using System;

    internal interface ISetupReadyTimeoutProvider
    {
        TimeSpan Timeout { get; }

        TimeSpan PollingInterval { get; }
    }
}
