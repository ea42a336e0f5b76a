/*
 * Exposes a single delay value used around Remote Access application startup.
 */
using System;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal interface IRemoteAccessApplicationStartupDelay
    {
        TimeSpan Delay { get; }
    }
}
