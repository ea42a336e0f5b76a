/*
 * Declares two internal sign-in delays: one before the first attempt and one between retries.
 */
namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth
{
    using System;

    internal interface ISignInDelay
    {
        TimeSpan InitialDelay { get; }

        TimeSpan RetryDelay { get; }
    }
}
