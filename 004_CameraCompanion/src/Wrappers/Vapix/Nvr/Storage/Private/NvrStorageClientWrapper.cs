/*
 * Wraps an NVR storage client so callers work with the program's Device, ConnectionInfo and share
 * models instead of raw client types. Each public method checks its arguments and turns the target
 * NVR into a VapixDevice. That VapixDevice comes either asynchronously from a Device or
 * synchronously from connection info plus credentials. The method then sends one request and
 * awaits it through AwaitNvrRequestAsync. Device create, update and delete calls reduce the
 * NvrDeviceResult to a Boolean that is true only for Success. Listing calls map each entry into a
 * local record with its MAC text upper-cased, which the serial lookup in TryGetExistingShareAsync
 * relies on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using Common.Extensions;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Storage.Private
{
    /// <summary>
    /// Holds no state beyond the two injected collaborators, so one instance can serve any number
    /// of NVRs. Exceptions from the converter or the awaited request are not caught, except in
    /// TryGetExistingShareAsync.
    /// </summary>
    internal class NvrStorageClientWrapper : INvrStorageClientWrapper
    {
        /// <summary>
        /// Sends the actual storage requests. Every call on it is awaited through
        /// AwaitNvrRequestAsync, which yields the typed result.
        /// </summary>
        private readonly IStorageClient storageClient;
        /// <summary>
        /// Resolves a Device asynchronously, or connection info plus credentials synchronously,
        /// into the VapixDevice the client needs.
        /// </summary>
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrStorageClientWrapper(IStorageClient storageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageClient = storageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Registers a storage device for the given serial with a fixed description string. Any
        /// result other than Success, such as a rejection by the NVR, gives false rather than an
        /// exception.
        /// </summary>
        public async Task<Boolean> CreateStorageDeviceAsync(Device device, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            Log.Info($"NVR: Creating NVR device {serial} on {device}");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = await this.storageClient.CreateStorageDeviceAsync(vapixDevice, serial, "Created by ObbeVia", ct).AwaitNvrRequestAsync();
            
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Like CreateStorageDeviceAsync, but also sends tunnel credentials, split into user name
        /// and password, and the camera address. All four reference arguments must be present, and
        /// both strings must be non-blank.
        /// </summary>
        public async Task<Boolean> CreateTunnelDeviceAsync(Device device, String cameraSerial, NetworkCredential tunnelCredentials, String cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial, nameof(cameraSerial));
            Parameter.RequiresNotNull(tunnelCredentials, nameof(tunnelCredentials));
            Parameter.RequiresNotNullOrWhiteSpace(cameraAddress, nameof(cameraAddress));

            Log.Info($"NVR: Creating NVR device {cameraSerial} on {device}");

            VapixDevice vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = await this.storageClient.CreateTunnelDeviceAsync(vapixDevice, cameraSerial, "Created by ObbeVia", tunnelCredentials.UserName, tunnelCredentials.Password, cameraAddress, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Sends the same fields as CreateTunnelDeviceAsync, including the fixed description. Here
        /// cameraAddress is not validated, so a null or blank address reaches the client unchanged.
        /// </summary>
        public async Task<Boolean> UpdateTunnelDeviceAsync(Device device, String cameraSerial, NetworkCredential tunnelCredentials, String cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial, nameof(cameraSerial));
            Parameter.RequiresNotNull(tunnelCredentials, nameof(tunnelCredentials));

            Log.Info($"NVR: Updating NVR device {cameraSerial} on {device}");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = await storageClient.UpdateTunnelDeviceAsync(vapixDevice, cameraSerial, "Created by ObbeVia", tunnelCredentials.UserName, tunnelCredentials.Password, cameraAddress, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Reuses the client's tunnel-update request but supplies only the serial and the new
        /// credentials.
        /// </summary>
        public async Task<Boolean> UpdatePasswordOnTunnelDeviceAsync(Device device, string cameraSerial, NetworkCredential tunnelCredentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial, nameof(cameraSerial));
            Parameter.RequiresNotNull(tunnelCredentials, nameof(tunnelCredentials));

            Log.Info($"NVR: Updating password on NVR device {cameraSerial} on {device}");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            // Null is passed for both the description and the camera address; only the serial and
            // credentials carry values.
            NvrDeviceResult result = await storageClient.UpdateTunnelDeviceAsync(vapixDevice, cameraSerial, null, tunnelCredentials.UserName, tunnelCredentials.Password, null, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Overload for when no Device is available. The VapixDevice is built synchronously from
        /// the connection info and credentials, and nothing is logged.
        /// </summary>
        public async Task<Boolean> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);

            NvrDeviceResult result = await storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Same request as the overload above, but the target is resolved from a Device.
        /// </summary>
        public async Task<Boolean> DeleteStorageDeviceAsync(Device device, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = await storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Creates a share from the given parameters and returns the path, user name and password
        /// that come back in the client's result.
        /// </summary>
        public async Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(nvrShareCreationInfo, nameof(nvrShareCreationInfo));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var nvrNetworkShare = await storageClient.AddShareAsync(vapixDevice, nvrShareCreationInfo.Serial, nvrShareCreationInfo.Description, nvrShareCreationInfo.Password, nvrShareCreationInfo.Quota, ct).AwaitNvrRequestAsync();

            return new NvrNetworkShareInfo(nvrNetworkShare.SharePath, nvrNetworkShare.UserName, nvrNetworkShare.Password);
        }

        /// <summary>
        /// Not marked async: it validates, builds the target synchronously and hands back the
        /// awaiting task directly. The serial is not checked here.
        /// </summary>
        public Task<Boolean> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            
            return storageClient.RemoveShareAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
        }

        /// <summary>
        /// Rotates the password of an existing share while keeping its serial, quota and user name.
        /// </summary>
        public async Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(existingShare, nameof(existingShare));

            Log.Info($"Preparing to update network share {existingShare.MacAddress} on NVR {device}.");

            // The quota is converted with Convert.ToInt32, which throws OverflowException for
            // values outside the Int32 range. The description is null. The new password is a GUID
            // in "N" format: 32 hex digits with no hyphens.
            var shareUpdateInfo = new NvrNetworkShareParameters(existingShare.MacAddress, Convert.ToInt32(existingShare.QuotaSizeMB), null, existingShare.UserName, Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

            // The new password exists only in the returned parameters. Callers must keep them if
            // they need the share's credentials afterwards. A rejected update gives null.
            if (!await UpdateShareAsync(device, shareUpdateInfo, ct))
                return null;

            Log.Info($"Successfully updated share {existingShare.MacAddress} on NVR {device}.");

            return shareUpdateInfo;
        }

        /// <summary>
        /// Forwards the Boolean from the client unchanged. Note that the client takes the token
        /// before the quota, description, user name and password.
        /// </summary>
        public async Task<Boolean> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(nvrNetworkShareParameters, nameof(nvrNetworkShareParameters));

            var vapixDevice = await this.toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await this.storageClient.UpdateShareAsync(vapixDevice, nvrNetworkShareParameters.Serial, ct, nvrNetworkShareParameters.Quota, nvrNetworkShareParameters.Description, nvrNetworkShareParameters.UserName, nvrNetworkShareParameters.Password).AwaitNvrRequestAsync();
        }

        /// <summary>
        /// Overload targeting connection info plus credentials. It returns the client's task
        /// without awaiting it here.
        /// </summary>
        public Task<Boolean> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));
            Parameter.RequiresNotNull(nvrNetworkShareParameters, nameof(nvrNetworkShareParameters));

            return this.storageClient.UpdateShareAsync(toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials), nvrNetworkShareParameters.Serial, ct, nvrNetworkShareParameters.Quota, nvrNetworkShareParameters.Description, nvrNetworkShareParameters.UserName, nvrNetworkShareParameters.Password).AwaitNvrRequestAsync();
        }

        /// <summary>
        /// Returns null in two cases, told apart only by the log message. One is when no share
        /// matches; the other is when listing throws a VapixException. Any other exception type
        /// propagates.
        /// </summary>
        public async Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, String deviceSerial)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial, nameof(deviceSerial));

            NvrListedNetworkShareInfo existingShare = null;
            try
            {
                // Uses CancellationToken.None, so this lookup cannot be cancelled by the caller.
                var shares = await ListSharesAsync(device, CancellationToken.None);
                // The comparison is exact and ordinal. Because listed MACs are upper-cased, a
                // serial given in lower case finds nothing. When several shares match, the first
                // one in list order is returned.
                existingShare = shares.FirstOrDefault(share => share.MacAddress == deviceSerial);

                if (existingShare == null)
                    Log.Warn($"No network share found for {deviceSerial} on NVR {device}.");
            }
            catch (VapixException vex)
            {
                Log.Warn($"Failed get existing NVR network share for {deviceSerial} on NVR {device} - {vex}");
            }
            return existingShare;
        }

        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // ToReadOnlyList materializes the mapped entries, so the list is fixed once returned.
            // When the NVR reports no shares, the result is empty.
            return (await storageClient.ListSharesAsync(vapixDevice, ct).AwaitNvrRequestAsync()).Select(ToListedNetworkShareInfo).ToReadOnlyList();
        }

        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            // Same mapping as the Device overload; the target is built synchronously from the
            // connection info and credentials.
            return (await storageClient.ListSharesAsync(toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials), ct).AwaitNvrRequestAsync()).Select(ToListedNetworkShareInfo).ToReadOnlyList();
        }

        /// <summary>
        /// Resolves the Device, then shares the private overload with the ConnectionInfo variant.
        /// </summary>
        public async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return (await ListStorageDevicesAsync(vapixDevice, ct));
        }

        public async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            return (await ListStorageDevicesAsync(vapixDevice, ct));
        }

        /// <summary>
        /// Common path for both public listing overloads. The fetch completes before returning, but
        /// the projection is not materialized.
        /// </summary>
        private async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            // Select is lazy. Each entry is upper-cased and wrapped only when the caller
            // enumerates, and again on every enumeration. An error in an entry, such as a null
            // MacAddress, therefore surfaces at enumeration time rather than here.
            return (await storageClient.ListStorageDevicesAsync(vapixDevice, ct).AwaitNvrRequestAsync()).Select(nvrStorageDevice => new NvrListedStorageDevice(nvrStorageDevice.MacAddress.ToUpperInvariant(), nvrStorageDevice.Address, nvrStorageDevice.Description));
        }

        private static NvrListedNetworkShareInfo ToListedNetworkShareInfo(NvrListedNetworkShare share)
        {
            // The client's Mac becomes the record's MAC address, upper-cased. This is what lets
            // TryGetExistingShareAsync compare serials with plain equality.
            return new NvrListedNetworkShareInfo(share.Path, share.Mac.ToUpperInvariant(), share.UserName, share.Description, share.QuotaSizeMB, share.UsedSizeMB);
        }
    }
}
