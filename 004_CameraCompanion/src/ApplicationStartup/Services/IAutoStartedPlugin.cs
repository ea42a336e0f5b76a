using System;

namespace CameraCompanion.ApplicationStartup.Services
{
    /// <summary>
    /// A background service started once at application start and disposed at exit.
    /// </summary>
    internal interface IAutoStartedPlugin : IDisposable
    {
        void Start();
    }
}
