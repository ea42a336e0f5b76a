/*
 * Supplies fixed sign-in waits: one second before the first attempt and five seconds before the
 * retry.
 */
using System;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net.Security.OAuth
{
    internal class SignInDelay : ISignInDelay
    {
        public TimeSpan InitialDelay => TimeSpan.FromSeconds(1);

        public TimeSpan RetryDelay => TimeSpan.FromSeconds(5);
    }
}
