/*
 * Contract for mapping the app's camera, device and install camera models onto Vapix camera,
 * device and video source types.
 */
using CameraCompanion.Devices;
using CameraCompanion.SetupWizard.InstallCameras;
using Axis.Vapix;

namespace CameraCompanion.Cameras
{
    public interface ICameraConverter
    {
        VapixCamera ToVapixCamera(Camera camera, bool isMultiplePortDevice, bool isMultipleViewDevice);
        VapixDevice ToVapixDevice(Camera camera);
        VapixDevice ToVapixDevice(Device source);
        VapixVideoSource ToVapixVideoSource(Camera source);

        /// <summary>
        /// These two overloads map from install cameras instead of configured cameras.
        /// </summary>
        VapixCamera ToVapixCamera(InstallCamera source);
        VapixDevice ToVapixDevice(InstallCamera source);
    }
}
