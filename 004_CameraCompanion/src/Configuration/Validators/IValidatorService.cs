/*
 * Validates configuration for a serial number and camera, optionally the device too.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Validators
{
    internal interface IValidatorService
    {
        Task ValidateConfigurationAsync(string serialNumber, CameraId cameraId, bool validateDevice);
    }
}
