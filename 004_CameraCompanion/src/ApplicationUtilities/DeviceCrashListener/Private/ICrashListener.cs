using System;

namespace CameraCompanion.ApplicationUtilities.DeviceCrashListener.Private
{
    /// <summary>
    /// Waits for crashes of one device while it is connected.
    /// </summary>
    internal interface ICrashListener : IDisposable
    {
        void Start();
    }
}
