using System;

namespace CameraCompanion.RemoteAccess.Installation.Private.Net
{
    /// <summary>
    /// How long to wait for the add-on to be ready for its one-time setup, and how often to ask.
    /// </summary>
    internal class SetupReadyTimeoutProvider : ISetupReadyTimeoutProvider
    {
        public TimeSpan Timeout => TimeSpan.FromSeconds(60);

        public TimeSpan PollingInterval => TimeSpan.FromSeconds(1);
    }
}
