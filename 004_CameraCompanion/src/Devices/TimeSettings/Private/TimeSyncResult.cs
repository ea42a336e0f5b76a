/*
 * Aggregates per-camera sync outcomes. Both properties are computed from the stored sequence on
 * each access. The parameterless constructor yields an empty list, which reports success with no
 * failed cameras because All is true on an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class TimeSyncResult
    {
        private readonly IEnumerable<DeviceTimeSyncResult> deviceTimeSyncResults;

        public TimeSyncResult() => deviceTimeSyncResults = new List<DeviceTimeSyncResult>();

        internal TimeSyncResult(IEnumerable<DeviceTimeSyncResult> deviceTimeSyncResults) => this.deviceTimeSyncResults = deviceTimeSyncResults;

        public bool IsSuccessful => deviceTimeSyncResults.All(result => result.Result == SyncResult.Ok);

        /// <summary>
        /// For outcomes Ok and a non-Ok one, IsSuccessful is false and this yields only the second
        /// camera, in sequence order.
        /// </summary>
        public IEnumerable<Camera> FailedCameras =>
            deviceTimeSyncResults.Where(result => result.Result != SyncResult.Ok)
                .Select(result => result.Camera);
    }
}
