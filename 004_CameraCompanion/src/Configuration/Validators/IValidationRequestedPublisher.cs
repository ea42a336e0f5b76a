/*
 * Publishes a validation request for a camera and serial number, optionally including the device.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Validators
{
    internal interface IValidationRequestedPublisher
    {
        void Publish(CameraId cameraId, string serialNumber, bool validateDevice);
    }
}
