/*
 * Declares showing a configuration error dialog for several cameras, several devices or one
 * device.
 */
using System.Collections.Generic;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;

namespace CameraCompanion.Configuration
{
    public interface IConfigurationErrorHandler
    {
        void ShowErrorDialog(IEnumerable<Camera> cameras);

        void ShowErrorDialog(IEnumerable<Device> devices);

        void ShowErrorDialog(Device device);
    }
}
