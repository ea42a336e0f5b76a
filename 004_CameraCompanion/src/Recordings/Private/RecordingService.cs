/*
 * Answers recording queries for cameras and devices: the start time of the first recording found
 * on a disk for one video source, and the list of active recordings on a device. Each query first
 * asks the connection status service and returns an empty answer (null or no recordings) while the
 * device is in maintenance. Otherwise it converts the camera or device to its VAPIX form before
 * asking the recording client. The two GetOldestRecordingAsync overloads run the same steps, one
 * taking serial number and video source index from a Camera and the other taking them as
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Recordings;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using Log = Axis.Core.Logging.Log;
 
namespace CameraCompanion.Recordings.Private
{
    using System.Globalization;

    using CameraCompanion.Devices.Api;

    internal class RecordingService : IRecordingService
    {
        private readonly IConnectionStatusService connectionStatusService;
        private readonly IDeviceInfoCache deviceInfoCache;
        private readonly IRecordingClient recordingClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public RecordingService(
            IConnectionStatusService connectionStatusService,
            IDeviceInfoCache deviceInfoCache,
            IRecordingClient recordingClient,
            IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.connectionStatusService = connectionStatusService;
            this.deviceInfoCache = deviceInfoCache;
            this.recordingClient = recordingClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Returns null both during maintenance and when the search finds no recording on the disk,
        /// so callers cannot tell those cases apart.
        /// </summary>
        public async Task<DateTime?> GetOldestRecordingAsync(Camera camera, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            if (this.connectionStatusService.HasStatus(
                    camera.SerialNumber,
                    ConnectionStatus.InMaintenance))
            {
                // No result when too many errors on device to avoid error alert and stack camera maintenance window.
                return null;
            }

            // The cached device info is needed only to know whether the device is multiple-port,
            // which decides the engine filter below.
            var info = await this.deviceInfoCache.GetDeviceInfoAsync(camera.SerialNumber);
            // For a multiple-port device the engine id is the one-based video source index as
            // invariant text, e.g. source 0 searches engine "1" and source 2 engine "3"; other
            // devices get no engine filter.
            var searchParameters = new SearchOptions(
                diskId: diskId,
                recordingsLimit: 1,
                ongoingRecordingLimit: null,
                expand: true,
                engineId: info.IsMultiplePortDevice ? (camera.VideoSourceIndex + 1).ToString(CultureInfo.InvariantCulture) : null);

            var vapixVideoSource = await this.toVapixDeviceConverter.ToVapixVideoSourceAsync(camera);
            var recordings = await this.recordingClient
                                     .ListRecordingsAsync(vapixVideoSource, searchParameters, ct);

            // With a limit of one recording, the answer is the start time of the first item the
            // client returns, or null for an empty list.
            return recordings.FirstOrDefault()?.StartTime;
        }

        /// <summary>
        /// Same steps as the Camera overload, with the serial number read from the device and the
        /// video source index given directly.
        /// </summary>
        public async Task<DateTime?> GetOldestRecordingAsync(Device device, uint videoSourceIndex, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            if (this.connectionStatusService.HasStatus(
                    device.SerialNumber,
                    ConnectionStatus.InMaintenance))
            {
                // No result when too many errors on device to avoid error alert and stack camera maintenance window.
                return null;
            }

            var info = await this.deviceInfoCache.GetDeviceInfoAsync(device.SerialNumber);
            var searchParameters = new SearchOptions(
                diskId: diskId,
                recordingsLimit: 1,
                ongoingRecordingLimit: null,
                expand: true,
                engineId: info.IsMultiplePortDevice ? (videoSourceIndex + 1).ToString(CultureInfo.InvariantCulture) : null);

            var vapixVideoSource = await this.toVapixDeviceConverter.ToVapixVideoSourceAsync(device, videoSourceIndex);
            var recordings = await this.recordingClient
                                     .ListRecordingsAsync(vapixVideoSource, searchParameters, ct);

            return recordings.FirstOrDefault()?.StartTime;
        }

        public async Task<IEnumerable<VapixRecording>> GetActiveRecordingsAsync(Device device, CancellationToken ct)
        {
            // During maintenance an empty sequence is returned without converting the device or
            // calling the client; device is not checked for null here.
            return this.connectionStatusService.HasStatus(device.SerialNumber, ConnectionStatus.InMaintenance)
                        ? Enumerable.Empty<VapixRecording>()
                        : await this.recordingClient.ListActiveRecordingsAsync(await this.toVapixDeviceConverter.ToVapixDeviceAsync(device), ct);
        }
    }
}
