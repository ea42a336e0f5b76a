/*
 * Storage failure error built on the configurable base, with a localized storage message and a
 * fixed label. CameraErrorService raises it for DeviceDiskException after recording the Storage
 * status.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras.ErrorStatus.ConfigurableError;
using Common.Telemetry;
using CameraCompanion.Properties;
using Parameter = Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ErrorStatus
{
    public class StorageError : ConfigurableCameraErrorBase
    {
        public StorageError(Camera camera)
                : base(camera)
        {

        }

        public override string ErrorStatusMessage => Resources.ConfigSheet_StorageError;

        public override string TrackName { get; } = "Storage error";
    }
}
