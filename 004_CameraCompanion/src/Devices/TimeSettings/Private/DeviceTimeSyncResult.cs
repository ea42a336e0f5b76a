/*
 * Pairs a camera with the outcome of syncing its time. The camera must be non-null, and both
 * values are set only in the constructor.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class DeviceTimeSyncResult
    {
        public DeviceTimeSyncResult(Camera camera, SyncResult syncResult)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));

            Camera = camera;
            Result = syncResult;
        }

        public Camera Camera { get; private set; }

        public SyncResult Result { get; private set; }
    }
}
