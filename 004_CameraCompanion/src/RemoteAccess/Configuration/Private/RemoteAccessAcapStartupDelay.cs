/*
 * Supplies a fixed remote-access application startup delay of eight seconds.
 */
using System;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessAcapStartupDelay : IRemoteAccessAcapStartupDelay
    {
        public TimeSpan Delay => TimeSpan.FromSeconds(8);
    }
}
