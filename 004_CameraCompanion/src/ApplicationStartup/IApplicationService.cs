using System.Collections.Generic;

namespace CameraCompanion.ApplicationStartup
{
    /// <summary>
    /// Starts the application from App.OnStartup and stops it from App.OnExit.
    /// </summary>
    internal interface IApplicationService
    {
        void Start(IEnumerable<string> applicationArguments);

        void Stop();
    }
}
