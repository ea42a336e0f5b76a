/*
 * Carries the camera for the SD card storage view model and rejects null at construction, so
 * Camera is never null afterwards.
 */
using CameraCompanion.Cameras;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    internal class SDCardStorageViewModelParameters
    {
        public SDCardStorageViewModelParameters(Camera camera)
        {
            Parameter.RequiresNotNull(camera);

            Camera = camera;
        }

        public Camera Camera { get; }
    }
}
