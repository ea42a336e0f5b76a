/*
 * Extends the camera configuration observer with a lookup that returns read-only camera
 * configurations for one serial number.
 */
using System.Collections.Generic;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public interface ICameraConfigurationAdapterService : ICameraConfigurationObserver
    {
        IReadOnlyCollection<CameraConfiguration> GetCameraConfigurations(string serialNumber);
    }
}
