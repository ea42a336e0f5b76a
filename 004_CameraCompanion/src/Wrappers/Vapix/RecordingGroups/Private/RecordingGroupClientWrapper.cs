/*
 * Creates, lists, updates and deletes recording groups on a companion Device through a VAPIX
 * recording group client. Every method checks its arguments, converts the Device to a VAPIX device
 * and awaits a single client call. Only the client calls use ConfigureAwait(false). The await on
 * the conversion still resumes on the captured context, if there is one.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Recordings.RecordingGroups;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using JetBrains.Annotations;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Vapix.RecordingGroups.Private
{
    /// <summary>
    /// Sealed. Its constructor takes the converter first and the client second, the reverse of the
    /// other wrappers.
    /// </summary>
    internal sealed class RecordingGroupClientWrapper : IRecordingGroupClientWrapper
    {
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IRecordingGroupClient recordingGroupClient;

        public RecordingGroupClientWrapper(IToVapixDeviceConverter toVapixDeviceConverter, IRecordingGroupClient recordingGroupClient)
        {
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.recordingGroupClient = recordingGroupClient;
        }

        public async Task CreateRecordingGroupAsync(
            [NotNull]Device device, [NotNull]CreateRecordingGroupRequest createRecordingGroupRequest, string diskId,  CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(createRecordingGroupRequest);
            // The diskId must be neither null nor whitespace, which is a stricter rule than the
            // plain null checks on the device and the request.
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await recordingGroupClient.CreateRecordingGroupAsync(vapixDevice, createRecordingGroupRequest, diskId, ct).ConfigureAwait(false);
        }

        public async Task DeleteRecordingGroupAsync([NotNull] Device device, [NotNull] string id, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            // The id gets the same whitespace check as diskId, so an empty or blank id is rejected
            // before the conversion runs.
            Parameter.RequiresNotNullOrWhiteSpace(id);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await recordingGroupClient.DeleteRecordingGroupAsync(vapixDevice, id, ct).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<RecordingGroup>> ListRecordingGroupsAsync([NotNull]Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var recordingGroups = await recordingGroupClient.ListRecordingGroupsAsync(vapixDevice, ct).ConfigureAwait(false);
            
            // Because of the null-conditional, a null result from the client is returned as null,
            // not as an empty collection. Otherwise the groups pass through ToReadOnlyList.
            return recordingGroups?.ToReadOnlyList();
        }

        /// <summary>
        /// Only the device and the request are checked. Which group gets updated is determined by
        /// the request object passed to the client.
        /// </summary>
        public async Task UpdateRecordingGroupAsync([NotNull]Device device, [NotNull]UpdateRecordingGroupRequest recordingGroupRequest, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(recordingGroupRequest);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await recordingGroupClient.UpdateRecordingGroupAsync(vapixDevice, recordingGroupRequest, ct).ConfigureAwait(false);
        }
    }
}
