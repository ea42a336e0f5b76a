using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using Axis.Vapix.Nvr.Storage.Volume;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info; 
using CameraCompanion.Security;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    /// <summary>
    /// Wraps IStorageVolumeClient calls for recorder storage volumes. It maps camera serial numbers
    /// to volume ids with the "storage_" prefix.
    /// </summary>
    internal class NvrStorageVolumeClientWrapper : INvrStorageVolumeClientWrapper
    {    
        private const string NvrStorageIdPrefix = "storage_";
        /// <summary>
        /// This is the exact error text the recorder returns when the list-volumes call is
        /// unsupported. It is compared against the exception message.
        /// </summary>
        private const string NvrStorageVolumeApiMissing = "Failed to list storage volumes: 140:Invalid request";
        private readonly IStorageVolumeClient storageVolumeClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrStorageVolumeClientWrapper(IStorageVolumeClient storageVolumeClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageVolumeClient = storageVolumeClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Attempts to create a storage volume on the NVR
        /// </summary>
        /// <exception cref="SecurityException">If the user didn't have the proper rights to create storage volume</exception>
        /// <exception cref="InvalidOperationException">If NVR response indicated that an error occured</exception>
        /// <exception cref="InvalidDataException">If NVR response indicated request failed on NVR internal validation</exception>
        /// <exception cref="ArgumentException">If a parameter had an invalid value</exception>
        /// <exception cref="HttpErrorStatusCodeException">If an unexpected HTTP response code was returned</exception>
        /// <exception cref="AggregateException">Upon exceptions caught when communicating with the device</exception>
        public async Task<CreateStorageVolumeResult> CreateStorageVolumeAsync(Device device, string serialNumber, int maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // maxAge must be positive. Zero or a negative value fails before any request is sent.
            Parameter.Requires(maxAge > 0);

            // Every volume this class creates gets the "storage_" prefix, which listing and serial
            // parsing depend on. For serial "ACCC8E000001" the id is "storage_ACCC8E000001".
            var storageId = NvrStorageIdPrefix + serialNumber;
            
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.CreateStorageVolumeAsync(vapixDevice, storageId, maxAge, ct));

            // "AlreadyRegistered" counts as success, so creating the volume for the same serial
            // twice is idempotent. The id is returned either way, so the caller can store it.
            var result = new CreateStorageVolumeResult(response.Status == NvrDiskResult.Success || response.Status == NvrDiskResult.AlreadyRegistered, storageId);

            return result;
        }

        /// <summary>
        /// Updates maxAge on an existing volume. The storageId is passed as given, with no prefix
        /// added, so it must be the full id as returned from create or list.
        /// </summary>
        public async Task<bool> UpdateStorageVolumeAsync(Device device, string storageId, int maxAge, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);
            // maxAge must be positive, as on create.
            Parameter.Requires(maxAge > 0);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.UpdateStorageVolumeAsync(vapixDevice, storageId, maxAge, ct));

            // Only Success counts. Any other status returns false rather than throwing.
            return response.Status == NvrDiskResult.Success;
        }

        /// <summary>
        /// Attempts to list storage volumes on an NVR.
        /// Will return an empty list of failed to find any ACC volume, or any volumes at all
        /// </summary>
        /// <exception cref="SecurityException">If the user doesn't have the proper rights to list storage volume</exception>
        /// <exception cref="InvalidOperationException">If NVR response indicated that an error occured</exception>
        /// <exception cref="InvalidDataException">If NVR response indicated request failed on NVR internal validation</exception>
        /// <exception cref="ArgumentException">If a parameter had an invalid value</exception>
        /// <exception cref="HttpErrorStatusCodeException">If an unexpected HTTP response code was returned</exception>
        /// <exception cref="AggregateException">Upon exceptions caught when communicating with the device</exception>
        public async Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The try covers the device conversion as well as the request. A conversion error
            // carrying the same message would also return an empty list.
            try
            {
                var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

                var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                    storageVolumeClient.ListStorageVolumesAsync(vapixDevice, ct));

                // Only volumes whose id starts with "storage_" are returned; others on the
                // recorder are dropped. The sequence is lazy, so the filter and prefix strip run
                // each time the caller enumerates it.
                return response.Data
                    .Where(nvrVolume => IsAccCameraStorage(nvrVolume.StorageId))
                    .Select(volume => new NvrStorageVolumeInfo(volume.StorageId, ParseSerialNumberFromStorageId(volume.StorageId), volume.MaxAge));
            }
            // When trying to connect to an AXIS Camera Station NVR running firmware where 'ListStorageVolumes' doesn't exist (1.x, 5.30 etc.)
            // then the device will respond with an error, which will be interpreted as an Axis.Vapix exception
            // with a message as defined by 'NvrStorageVolumeApiMissing' which will be caught here
            // All other exceptions will simply be thrown
            // This isn't perfect as we can't be sure that the only API call to return 'Invalid request'
            // is the ListStorageVolumes call, but it is probably good enough
            catch (Exception e) when (e.IsNotFatal())
            {
                // The match is on the whole message, ignoring case. Any other text, even a
                // different error code with the same wording, is rethrown unchanged.
                if (string.Equals(e.Message, NvrStorageVolumeApiMissing, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("NVR: Tried to call ListStorageVolumes API endpoint that doesn't exist. Most likely because of old firmware on NVR.");
                    return Enumerable.Empty<NvrStorageVolumeInfo>();
                }

                throw;
            }
        }

        /// <summary>
        /// Attempts to list storage volumes on an NVR.
        /// Will return an empty list of failed to find any ACC volume, or any volumes at all
        /// </summary>
        /// <exception cref="SecurityException">If the user doesn't have the proper rights to list storage volume</exception>
        /// <exception cref="InvalidOperationException">If NVR response indicated that an error occurred</exception>
        /// <exception cref="InvalidDataException">If NVR response indicated request failed on NVR internal validation</exception>
        /// <exception cref="ArgumentException">If a parameter had an invalid value</exception>
        /// <exception cref="HttpErrorStatusCodeException">If an unexpected HTTP response code was returned</exception>
        /// <exception cref="AggregateException">Upon exceptions caught when communicating with the device</exception>
        public async Task<IEnumerable<NvrStorageVolumeInfo>> ListStorageVolumesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            // This builds the device directly from the connection details, with no Device or
            // converter, so volumes can be listed before a Device exists.
            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);

            // Unlike the device overload, the VapixDevice is built before the try. A failure while
            // building it is never mapped to an empty list.
            try
            {
                var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                    storageVolumeClient.ListStorageVolumesAsync(vapixDevice, ct));

                // Same filter and projection as the device overload. A volume
                // "storage_ACCC8E000001" yields the serial "ACCC8E000001".
                return response.Data
                    .Where(nvrVolume => IsAccCameraStorage(nvrVolume.StorageId))
                    .Select(volume => new NvrStorageVolumeInfo(volume.StorageId, ParseSerialNumberFromStorageId(volume.StorageId), volume.MaxAge));
            }
            // When trying to connect to an AXIS Camera Station NVR running firmware where 'ListStorageVolumes' doesn't exist (1.x, 5.30 etc.)
            // then the device will respond with an error, which will be interpreted as an Axis.Vapix exception
            // with a message as defined by 'NvrStorageVolumeApiMissing' which will be caught here
            // All other exceptions will simply be thrown
            // This isn't perfect as we can't be sure that the only API call to return 'Invalid request'
            // is the ListStorageVolumes call, but it is probably good enough
            catch (Exception e) when (e.IsNotFatal())
            {
                // The whole message must match, ignoring case. Any other failure is rethrown so
                // callers still see real errors.
                if (string.Equals(e.Message, NvrStorageVolumeApiMissing, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("NVR: Tried to call ListStorageVolumes API endpoint that doesn't exist. Most likely because of old firmware on NVR.");
                    return Enumerable.Empty<NvrStorageVolumeInfo>();
                }

                throw;
            }
        }
        
        /// <summary>
        /// Attempts to delete a storage volume on the NVR with the given id
        /// </summary>
        /// <exception cref="SecurityException">If the user didn't have the proper rights to delete the storage volume</exception>
        /// <exception cref="InvalidOperationException">If NVR response indicated that an error occurred</exception>
        /// <exception cref="InvalidDataException">If NVR response indicated request failed on NVR internal validation</exception>
        /// <exception cref="ArgumentException">If a parameter had an invalid value</exception>
        /// <exception cref="HttpErrorStatusCodeException">If an unexpected HTTP response code was returned</exception>
        /// <exception cref="AggregateException">Upon exceptions caught when communicating with the device</exception>
        public async Task<bool> DeleteStorageVolumeAsync(Device device, string storageId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(storageId);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(
                storageVolumeClient.DeleteStorageVolumeAsync(vapixDevice, storageId, ct));

            // Only Success counts. Any other status, including a missing volume, returns false.
            return response.Status == NvrDiskResult.Success;
        }

        private static string ParseSerialNumberFromStorageId(string storageId)
        {
            // Strips the fixed prefix length. This is only valid after IsAccCameraStorage has
            // confirmed the prefix; a shorter id would throw.
            return storageId.Substring(NvrStorageIdPrefix.Length);
        }

        private static bool IsAccCameraStorage(string storageId)
        {
            // The comparison is ordinal and case-sensitive, so "Storage_x" is not treated as one
            // of this app's volumes.
            return storageId.StartsWith(NvrStorageIdPrefix, StringComparison.Ordinal);
        }
        
        private static VapixDevice CreateVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
        {
            // The last argument is passed as null for every device built this way.
            return new VapixDevice(connectionInfo.Address, connectionInfo.Port, credentials, connectionInfo.SecurityMode, null);
        }
    }
}
