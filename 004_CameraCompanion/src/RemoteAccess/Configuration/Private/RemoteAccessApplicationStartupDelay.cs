/*
 * Provides a fixed eight-second startup delay through IRemoteAccessApplicationStartupDelay.
 */
using System;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessApplicationStartupDelay : IRemoteAccessApplicationStartupDelay
    {
        public TimeSpan Delay => TimeSpan.FromSeconds(8);
    }
}
