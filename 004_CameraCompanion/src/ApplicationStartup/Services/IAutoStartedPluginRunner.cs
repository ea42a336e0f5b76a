using System;

namespace CameraCompanion.ApplicationStartup.Services
{
    /// <summary>
    /// Starts every auto-started plugin, and disposes them all when disposed.
    /// </summary>
    internal interface IAutoStartedPluginRunner : IDisposable
    {
        void Start();
    }
}
