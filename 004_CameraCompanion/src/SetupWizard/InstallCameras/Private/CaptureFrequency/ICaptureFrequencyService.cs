/*
 * Declares setting a device's capture frequency from a geo identifier, and the alternating-current
 * frequencies a region can have.
 */
using CameraCompanion.Devices;
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency {
    internal interface ICaptureFrequencyService {
        Task SetCaptureFrequencyAsync(Device device, int geoid);
    }
    internal enum RegionFrequency {
        AC50Hz = 0, 
        AC60Hz = 1,
        AC50And60Hz = 2,
    }
}
