/*
 * Applies default recording setups to a camera, asynchronously and cancellably: continuous or
 * motion recording to a storage id, each with an enable flag, and a combined stream and storage
 * setup.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings
{
    public interface IDefaultRecordConfigurationService
    {
        Task SetDefaultContinuousConfigurationAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string storageId, bool enableContinuousRecording, CancellationToken ct);

        Task SetDefaultMotionConfigurationAsync(VapixCamera camera, DeviceCapabilities deviceCapabilities, string storageId, bool enableMotionRecording, CancellationToken ct);

        /// <summary>
        /// Unlike the other two methods, this one takes a Device separately from the Camera, plus
        /// stream profile quality, recording mode, and multi-port and multi-view flags.
        /// </summary>
        Task SetDefaultStreamStorageConfigurationAsync(Device onDevice, Camera camera, DeviceCapabilities deviceCapabilities, string storageId, bool enableRecording, StreamProfileQuality quality, RecordingMode recordingMode, bool isMultiplePortDevice, bool isMultipleViewDevice, CancellationToken ct);
    }
}
