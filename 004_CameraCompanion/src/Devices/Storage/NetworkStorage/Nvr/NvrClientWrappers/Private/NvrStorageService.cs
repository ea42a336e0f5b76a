/*
 * Turns the program's device descriptions into Vapix device objects and drives an NVR's storage
 * client to create, update, list and delete storage devices, tunnel devices and network shares.
 * Each public method checks its arguments and obtains a VapixDevice, either from a Device through
 * the injected converter or built locally from a ConnectionInfo and credentials. It then passes
 * the storage client's task through NvrClientCallsWrapper.AwaitNvrRequestAsync. Device results are
 * reduced to a bool by comparing against NvrDeviceResult.Success, while share and listing results
 * are mapped into the program's own models. CreateUpdatedNvrNetworkShareAsync is a multi-step
 * flow: it builds share parameters with a fresh password, applies them through UpdateShareAsync,
 * and returns them only when that update succeeds.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using storageDevice = CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    /// <summary>
    /// NvrStorageService extends the functionality of Vapix with useful functionality 
    /// for performing complex actions towards the NVR. 
    /// Which means it is not a simple 1:1 wrapper, as most of the service classes are.
    /// Instead, the NvrStorageService method should be seen as doing a 1:n operation
    /// where more than one request can be involved in a conversation with the NVR to
    /// fulfill the objective of the call.
    /// </summary>
    internal class NvrStorageService : INvrStorageService
    {
        /// <summary>
        /// Every NVR request in this class goes through this client, either directly or via another
        /// method of the class (TryGetExistingShareAsync reaches it through ListSharesAsync).
        /// </summary>
        private readonly Axis.Vapix.Nvr.Storage.IStorageClient storageClient;
        /// <summary>
        /// Used only by the Device overloads, which await it to get a VapixDevice; the
        /// ConnectionInfo overloads skip it and build one synchronously with CreateVapixDevice.
        /// </summary>
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public NvrStorageService(Axis.Vapix.Nvr.Storage.IStorageClient storageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageClient = storageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        /// <summary>
        /// Registers an enabled storage device with the given serial and a fixed description.
        /// Returns true only when the client reports NvrDeviceResult.Success; any other result
        /// value gives false.
        /// </summary>
        public async Task<bool> CreateStorageDeviceAsync(Device device, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            Log.Info($"NVR: Creating NVR device {serial} on {device}");
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var nvrDeviceResult = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.CreateStorageDeviceAsync(vapixDevice, serial, "Created by Contoso Companion", enabled: true, ct: ct));

            return nvrDeviceResult == Axis.Vapix.Nvr.Storage.NvrDeviceResult.Success;
        }

        /// <summary>
        /// Same flow as CreateStorageDeviceAsync, but the entry is a tunnel device. The user name
        /// and password are read from tunnelCredentials, and the camera address and port are
        /// forwarded with them; cameraPort is passed as given, with no range check here.
        /// </summary>
        public async Task<bool> CreateTunnelDeviceAsync(Device device, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial, nameof(cameraSerial));
            Parameter.RequiresNotNull(tunnelCredentials, nameof(tunnelCredentials));
            Parameter.RequiresNotNullOrWhiteSpace(cameraAddress, nameof(cameraAddress));

            Log.Info($"NVR: Creating NVR device {cameraSerial} on {device}");
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var nvrDeviceResult = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.CreateTunnelDeviceAsync(vapixDevice, cameraSerial, "Created by Contoso Companion", enabled: true, tunnelUserName: tunnelCredentials.UserName, tunnelPassword: tunnelCredentials.Password, cameraAddress: cameraAddress, cameraPort: cameraPort, ct: ct));

            return nvrDeviceResult == Axis.Vapix.Nvr.Storage.NvrDeviceResult.Success;
        }

        /// <summary>
        /// Sends the same values as CreateTunnelDeviceAsync, including the fixed description, to
        /// the client's update call. The enabled flag is always sent as true.
        /// </summary>
        public async Task<bool> UpdateTunnelDeviceAsync(Device device, string cameraSerial, NetworkCredential tunnelCredentials, string cameraAddress, uint cameraPort, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial, nameof(cameraSerial));
            Parameter.RequiresNotNull(tunnelCredentials, nameof(tunnelCredentials));
            Parameter.RequiresNotNullOrWhiteSpace(cameraAddress, nameof(cameraAddress));

            Log.Info($"NVR: Updating NVR device {cameraSerial} on {device}");
            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var nvrDeviceResult = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.UpdateTunnelDeviceAsync(vapixDevice, cameraSerial, "Created by Contoso Companion", enabled: true, tunnelUserName: tunnelCredentials.UserName, tunnelPassword: tunnelCredentials.Password, cameraAddress: cameraAddress, cameraPort: cameraPort, ct: ct));

            return nvrDeviceResult == Axis.Vapix.Nvr.Storage.NvrDeviceResult.Success;
        }

        /// <summary>
        /// Needs no Device: the target NVR is described by connectionInfo and credentials, which
        /// CreateVapixDevice turns into a VapixDevice without awaiting anything.
        /// </summary>
        public async Task<bool> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));
            Parameter.RequiresNotNullOrWhiteSpace(serial, nameof(serial));

            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);
            var nvrDeviceResult = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct));

            return nvrDeviceResult == Axis.Vapix.Nvr.Storage.NvrDeviceResult.Success;
        }

        public async Task<IEnumerable<storageDevice.NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var nvrStorageDevices = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.ListStorageDevicesAsync(vapixDevice, ct));

            // Select is deferred, so the NvrListedStorageDevice objects are built only when the
            // caller enumerates the result. Each further enumeration builds new instances, and the
            // NVR listing is not requested again.
            var storageDeviceModels = nvrStorageDevices.Select(nvrStorageDevice => new storageDevice.NvrListedStorageDevice(nvrStorageDevice.MacAddress, nvrStorageDevice.Description, nvrStorageDevice.IsEnabled));
            return storageDeviceModels;
        }

        /// <summary>
        /// Overload for callers that hold only connection details. The projection is identical to
        /// the Device overload, so a change to one mapping needs the same change in the other.
        /// </summary>
        public async Task<IEnumerable<storageDevice.NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);
            var nvrStorageDevices = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.ListStorageDevicesAsync(vapixDevice, ct));

            var storageDeviceModels = nvrStorageDevices.Select(nvrStorageDevice => new storageDevice.NvrListedStorageDevice(nvrStorageDevice.MacAddress, nvrStorageDevice.Description, nvrStorageDevice.IsEnabled));
            return storageDeviceModels;
        }

        /// <summary>
        /// The path, user name and password of the returned share info come from the NVR's reply,
        /// not from nvrShareCreationInfo. The request itself sends the serial, description,
        /// password and quota.
        /// </summary>
        public async Task<storageDevice.NvrNetworkShareInfo> AddShareAsync(Device device, storageDevice.NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(nvrShareCreationInfo, nameof(nvrShareCreationInfo));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var createdShare = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.AddShareAsync(vapixDevice, nvrShareCreationInfo.Serial, nvrShareCreationInfo.Description, nvrShareCreationInfo.Password, nvrShareCreationInfo.Quota, ct));
            return new storageDevice.NvrNetworkShareInfo(createdShare.SharePath, createdShare.UserName, createdShare.Password);
        }

        /// <summary>
        /// Not async: the wrapped task is returned without awaiting it. Any exception from the
        /// argument checks or from CreateVapixDevice is raised at call time, while request failures
        /// appear only when the caller awaits the returned task.
        /// </summary>
        public Task<bool> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);
            var result = storageClient.RemoveShareAsync(vapixDevice, serial, ct);
            return NvrClientCallsWrapper.AwaitNvrRequestAsync(result);
        }

        /// <summary>
        /// Builds parameters for the existing share, keyed by its MacAddress, and keeps its quota
        /// and user name. Only a new random password is set, and the description is left null. The
        /// parameters are returned when the update succeeds; otherwise the method returns null.
        /// </summary>
        public async Task<storageDevice.NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, storageDevice.NvrListedNetworkShareInfo existingShare, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(existingShare, nameof(existingShare));

            Log.Info($"Preparing to update network share {existingShare.MacAddress} on NVR {device}.");

            // Convert.ToInt32 throws OverflowException when QuotaSizeMB is outside the Int32
            // range. A fractional value is rounded to the nearest integer, with ties going to
            // even, so 2.5 becomes 2 and 3.5 becomes 4. The "N" format gives 32 hex digits without
            // hyphens, such as 3f2504e04f8911d39a0c0305e82c3301.
            var shareUpdateInfo = new storageDevice.NvrNetworkShareParameters(
                serial: existingShare.MacAddress,
                quota: Convert.ToInt32(existingShare.QuotaSizeMB),
                description: null,
                userName: existingShare.UserName,
                //Creates a new password as preparation to recreate the share and tunnel device
                password: Guid.NewGuid().ToString("N", System.Globalization.CultureInfo.InvariantCulture)
                );

            // If the recorder does not accept the update, no parameters are returned, because
            // the new password was never applied.
            if (!await UpdateShareAsync(device, shareUpdateInfo, ct))
            {
                Log.Warn($"Failed to update share {existingShare.MacAddress} on NVR {device}.");
                return null;
            }

            Log.Info($"Successfully updated share {existingShare.MacAddress} on NVR {device}.");

            // This is the same instance that was sent in the update, so its Password is the value
            // now set on the share. The caller receives no other copy of it.
            return shareUpdateInfo;
        }

        /// <summary>
        /// Unlike the device methods, no NvrDeviceResult comparison is done here. The bool comes
        /// straight from the wrapped client call.
        /// </summary>
        public async Task<bool> UpdateShareAsync(Device device, storageDevice.NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(nvrNetworkShareParameters, nameof(nvrNetworkShareParameters));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var update = storageClient.UpdateShareAsync(vapixDevice, nvrNetworkShareParameters.Serial, ct, nvrNetworkShareParameters.Quota, nvrNetworkShareParameters.Description, nvrNetworkShareParameters.UserName, nvrNetworkShareParameters.Password);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(update);
        }

        /// <summary>
        /// Connection-details variant of the method above. Like RemoveShareAsync, it returns the
        /// wrapped task without awaiting, so failures from the checks surface immediately and
        /// request failures surface on await.
        /// </summary>
        public Task<bool> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, storageDevice.NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));
            Parameter.RequiresNotNull(nvrNetworkShareParameters, nameof(nvrNetworkShareParameters));

            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);
            var update = storageClient.UpdateShareAsync(vapixDevice, nvrNetworkShareParameters.Serial, ct, nvrNetworkShareParameters.Quota, nvrNetworkShareParameters.Description, nvrNetworkShareParameters.UserName, nvrNetworkShareParameters.Password);
            return NvrClientCallsWrapper.AwaitNvrRequestAsync(update);
        }

        /// <summary>
        /// Returns null in two cases: when no share matches, and when listing fails with a
        /// VapixException. Callers cannot tell these cases apart from the result and must treat
        /// null as "no usable share".
        /// </summary>
        public async Task<storageDevice.NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial, nameof(deviceSerial));

            storageDevice.NvrListedNetworkShareInfo existingShare = null;

            try
            {
                // CancellationToken.None means this lookup cannot be cancelled by the caller,
                // because the method accepts no token.
                var shares = await ListSharesAsync(device, CancellationToken.None);
                // String equality is ordinal and case-sensitive, so a serial differing only in
                // letter case from the share's MAC is not found. If two shares have the same MAC,
                // the first one listed wins.
                existingShare = shares.FirstOrDefault(share => share.MacAddress == deviceSerial);
                if (existingShare is null)
                {
                    Log.Warn($"No network share found for {deviceSerial} on NVR {device}.");
                }
            }
            catch (VapixException e)
            {
                // Only VapixException is caught and logged. Any other exception from the
                // conversion or the request propagates to the caller.
                Log.Warn($"Failed get existing NVR network share for {deviceSerial} on NVR {device} - {e}");
            }
            return existingShare;
        }

        public async Task<IReadOnlyList<storageDevice.NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var nvrShares = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.ListSharesAsync(vapixDevice, ct));

            // The mapping goes through ToReadOnlyList to match the IReadOnlyList return type,
            // unlike the storage-device listing, which returns a plain Select.
            return nvrShares.Select(ToListedNetworkShareInfo).ToReadOnlyList();
        }

        public async Task<IReadOnlyList<storageDevice.NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials, nameof(credentials));

            var vapixDevice = CreateVapixDevice(connectionInfo, credentials);

            var nvrShares = await NvrClientCallsWrapper.AwaitNvrRequestAsync(storageClient.ListSharesAsync(vapixDevice, ct));

            return nvrShares.Select(ToListedNetworkShareInfo).ToReadOnlyList();
        }

        /// <summary>
        /// The credentials object is handed to the VapixDevice as is. The security mode is always
        /// set to Unknown here, whatever the connection info describes.
        /// </summary>
        private static VapixDevice CreateVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
        {
            return new VapixDevice(
                address: connectionInfo.Address,
                port: connectionInfo.Port,
                credentials: credentials,
                securityMode: VapixSecurityMode.Unknown
                );
        }

        private static storageDevice.NvrListedNetworkShareInfo ToListedNetworkShareInfo(Axis.Vapix.Nvr.Storage.NvrListedNetworkShare share)
        {
            // The share's Mac becomes the model's MacAddress, which TryGetExistingShareAsync
            // compares against serials. The constructor arguments are positional, so reordering
            // them would silently swap fields of the same type.
            return new storageDevice.NvrListedNetworkShareInfo(share.Path, share.Mac, share.UserName, share.Description, share.QuotaSizeMB, share.UsedSizeMB);
        }
    }
}
