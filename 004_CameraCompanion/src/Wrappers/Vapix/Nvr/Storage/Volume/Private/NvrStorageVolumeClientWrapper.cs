/*
 * Manages storage volumes on an NVR, one per camera, each keyed by an ID made of the prefix
 * storage_ followed by the camera serial number. Create builds that ID, while Update and Delete
 * take an existing ID. The two List overloads keep only volumes whose ID carries the prefix and
 * recover the serial from the rest. Every request first resolves a VapixDevice, from a Device or
 * from connection info and credentials, then goes through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync. Listing returns an empty sequence when the exception
 * message matches the known text for the missing listing API.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume.Private
{
    internal class NvrStorageVolumeClientWrapper : INvrStorageVolumeClientWrapper
    {
        /// <summary>
        /// Example: serial ABC123 gives storage ID storage_ABC123, and parsing strips the first
        /// eight characters to get ABC123 back.
        /// </summary>
        private const string NvrStorageIdPrefix = "storage_";

        /// <summary>
        /// Compared against exception messages ignoring case; any other message is rethrown.
        /// </summary>
        private const string NvrStorageVolumeApiMissing = "Failed to list storage volumes: 140:Invalid request";

        private readonly IStorageVolumeClient storageVolumeClient;

        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrStorageVolumeClientWrapper(IStorageVolumeClient storageVolumeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageVolumeClient = storageVolumeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(Device device, string serialNumber, int maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber, "serialNumber");
            Parameter.Requires(maxAge > 0, "maxAge");

            var storageId = NvrStorageIdPrefix + serialNumber;

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrResponse<NvrDiskResult> response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.storageVolumeClient.CreateStorageVolumeAsync(vapixDevice, storageId, maxAge, ct));

            // AlreadyExists also counts as success, so creating the same camera's volume twice
            // reports success with the same ID both times; any other status gives false.
            return new CreateStorageVolumeResult(success: response.Status == NvrDiskResult.Ok || response.Status == NvrDiskResult.AlreadyExists, storageId);
        }

        public async Task<bool> UpdateStorageVolumeAsync(Device device, string storageId, int maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            Parameter.RequiresNotNullOrWhiteSpace(storageId, "storageId");
            Parameter.Requires(maxAge > 0, "maxAge");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrResponse<NvrDiskResult> response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.storageVolumeClient.UpdateStorageVolumeAsync(vapixDevice, storageId, maxAge, ct));

            // Any status other than Ok returns false rather than throwing.
            return response.Status == NvrDiskResult.Ok;
        }

        public async Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            try
            {
                VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

                // The Where and Select are lazy, and only the awaited request sits inside the try.
                // An exception raised while the caller enumerates the result is therefore not
                // caught here.
                return (await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.storageVolumeClient.ListStorageVolumesAsync(vapixDevice, ct)))
                    .Data
                    .Where(nvrVolume => IsAccCameraStorage(nvrVolume.StorageId))
                    .Select(volume => new NvrStorageVolumeInfo(volume.StorageId, ParseSerialNumberFromStorageId(volume.StorageId), volume.MaxAge));
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                // The match is on the exact message text, ignoring case. A different wording makes
                // the exception propagate instead of producing the empty list.
                if (string.Equals(ex.Message, NvrStorageVolumeApiMissing, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("NVR: Tried to call ListStorageVolumes API endpoint that doesn't exist. Most likely because of old firmware on NVR.");

                    return Enumerable.Empty<NvrStorageVolumeInfo>();
                }

                throw;
            }
        }

        /// <summary>
        /// Serves callers that have no Device object. The conversion here is synchronous and runs
        /// before the try, so its exceptions are never turned into an empty list.
        /// </summary>
        public async Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, "connectionInfo");
            Parameter.RequiresNotNull(credentials, "credentials");

            var vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            try
            {
                return (await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.storageVolumeClient.ListStorageVolumesAsync(vapixDevice, ct)))
                    .Data
                    .Where(nvrVolume => IsAccCameraStorage(nvrVolume.StorageId))
                    .Select(volume => new NvrStorageVolumeInfo(volume.StorageId, ParseSerialNumberFromStorageId(volume.StorageId), volume.MaxAge));
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                if (string.Equals(e.Message, NvrStorageVolumeApiMissing, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("NVR: Tried to call ListStorageVolumes API endpoint that doesn't exist. Most likely because of old firmware on NVR.");

                    return Enumerable.Empty<NvrStorageVolumeInfo>();
                }

                throw;
            }
        }

        /// <summary>
        /// Returns true only for Ok; other statuses give false, while exceptions from the request
        /// itself still propagate.
        /// </summary>
        public async Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, "device");
            Parameter.RequiresNotNullOrWhiteSpace(storageId, "storageId");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrResponse<NvrDiskResult> response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(this.storageVolumeClient.DeleteStorageVolumeAsync(vapixDevice, storageId, ct));

            return response.Status == NvrDiskResult.Ok;
        }

        /// <summary>
        /// Assumes the ID starts with the prefix and is only called after IsAccCameraStorage has
        /// passed, so an ID of exactly storage_ yields an empty serial.
        /// </summary>
        private static string ParseSerialNumberFromStorageId(string storageId)
        {
            return storageId.Substring(NvrStorageIdPrefix.Length);
        }

        /// <summary>
        /// The ordinal comparison is case-sensitive, so Storage_X is skipped while storage_X is
        /// kept.
        /// </summary>
        private static bool IsAccCameraStorage(string storageId)
        {
            return storageId.StartsWith(NvrStorageIdPrefix, StringComparison.Ordinal);
        }
    }
}
