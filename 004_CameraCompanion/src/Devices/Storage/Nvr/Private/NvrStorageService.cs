/*
 * Manages recorder-side storage for cameras: storage devices, external/tunnel devices that let the
 * recorder reach a camera, and network shares with quotas and credentials. Each public method
 * first turns the app's Device (or connection info plus credentials) into a VapixDevice through
 * the converter, then calls a storage or external-device client. Create, update and delete of
 * external devices first ask the API service whether the external-device API at version 2.0 or
 * later exists, and use the V2 client if so, or the older storage-client tunnel calls if not.
 * Share listings come back with MAC and ID values in upper case.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Nvr.ExternalDevice;
using Axis.Vapix.Nvr.Storage;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using Common.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Api;

namespace CameraCompanion.Devices.Storage.Nvr.Private
{
    internal partial class NvrStorageService : INvrStorageService
    {
        /// <summary>
        /// Sent as the description of every storage, external and tunnel device this service
        /// creates or fully updates.
        /// </summary>
        private const string DefaultStorageDeviceDescription = "Created by Video Companion Classic";
        /// <summary>
        /// API id checked together with MinimumExternalDeviceApi to choose between the V2
        /// external-device client and the older tunnel calls on the storage client.
        /// </summary>
        private const string ExternalDeviceApiId = "ext-ip-dev-info";
        private static readonly Version MinimumExternalDeviceApi = new Version(2, 0);
        private readonly IStorageClient storageClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IApiService apiService;
        private readonly IExternalDeviceClientV2 externalDeviceClientV2;

        public NvrStorageService(IStorageClient storageClient, IToVapixDeviceConverter toVapixDeviceConverter, IApiService apiService, IExternalDeviceClientV2 externalDeviceClientV2)
        {
            this.storageClient = storageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.apiService = apiService;
            this.externalDeviceClientV2 = externalDeviceClientV2;
        }

        /// <summary>
        /// Returns true only when the storage client reports NvrDeviceResult.Ok. Any other result
        /// gives false rather than an exception.
        /// </summary>
        public async Task<bool> CreateStorageDeviceAsync(Device nvrDevice, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(nvrDevice);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            Log.Info($"Creating storage device {serial} on {nvrDevice}.");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(nvrDevice);
            var result = await storageClient.CreateStorageDeviceAsync(vapixDevice, serial, DefaultStorageDeviceDescription, ct).ConfigureAwait(false);
            return result == NvrDeviceResult.Ok;
        }

        public async Task<bool> CreateExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, string cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial);
            Parameter.RequiresNotNull(externalDeviceCredentials);
            Parameter.RequiresNotNullOrWhiteSpace(cameraAddress);

            Log.Info($"NVR: Creating NVR device {cameraSerial} on {device}");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);


            // The V2 path has no result code to compare. Once the awaited request finishes without
            // throwing, the method returns true.
            if (await apiService.IsApiAvailableAsync(device, ExternalDeviceApiId, ct, MinimumExternalDeviceApi).ConfigureAwait(false))
            {
                // The camera serial fills both of the first two request fields. RTP runs over TCP,
                // every certificate is accepted, and RTSP keep-alive is left on (the disable flag
                // is 0).
                var request = new CreateExternalDeviceRequest(
                    cameraSerial,
                    cameraSerial,
                    DefaultStorageDeviceDescription,
                    cameraAddress,
                    externalDeviceCredentials.UserName,
                    externalDeviceCredentials.Password,
                    RtpProtocol.Tcp,
                    CertificateValidation.AcceptAll,
                    disableRtspKeepAlive: 0);

                await externalDeviceClientV2.CreateDeviceAsync(vapixDevice, request, ct).AwaitNvrRequestAsync();
                return true;
            }

            // Fallback for recorders without API 2.0: a tunnel device carrying the same serial,
            // description, credentials and address. Success here means a result of Ok.
            var result = await storageClient.CreateTunnelDeviceAsync(vapixDevice, cameraSerial, DefaultStorageDeviceDescription, externalDeviceCredentials.UserName, externalDeviceCredentials.Password, cameraAddress, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Ok;
        }

        /// <summary>
        /// Unlike create, cameraAddress is not validated here. A null or blank address is passed
        /// through to whichever client is chosen.
        /// </summary>
        public async Task<bool> UpdateExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, string cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial);
            Parameter.RequiresNotNull(externalDeviceCredentials);

            Log.Info($"NVR: Updating NVR device {cameraSerial} on {device}");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            if (await apiService.IsApiAvailableAsync(device, ExternalDeviceApiId, ct, MinimumExternalDeviceApi).ConfigureAwait(false))
            {
                // Sends the full set of fields again, so the description is reset to the default
                // text on every update.
                var request = new UpdateExternalDeviceRequest(
                    cameraSerial,
                    cameraSerial,
                    DefaultStorageDeviceDescription,
                    cameraAddress,
                    externalDeviceCredentials.UserName,
                    externalDeviceCredentials.Password);

                await externalDeviceClientV2.UpdateDeviceAsync(vapixDevice, request, ct).AwaitNvrRequestAsync();
                return true;
            }

            var result = await storageClient.UpdateTunnelDeviceAsync(vapixDevice, cameraSerial, DefaultStorageDeviceDescription, externalDeviceCredentials.UserName, externalDeviceCredentials.Password, cameraAddress, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Ok;
        }

        public async Task<bool> UpdatePasswordOnExternalDeviceAsync(Device device, string cameraSerial, NetworkCredential externalDeviceCredentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerial);
            Parameter.RequiresNotNull(externalDeviceCredentials);

            Log.Info($"NVR: Updating password on NVR device {cameraSerial} on {device}");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            // Only the serial (in both fields) and the credentials are given. The other request
            // fields keep their constructor defaults, so only the password change is meant.
            if (await apiService.IsApiAvailableAsync(device, ExternalDeviceApiId, ct, MinimumExternalDeviceApi).ConfigureAwait(false))
            {
                var request = new UpdateExternalDeviceRequest(
                    cameraSerial,
                    cameraSerial,
                    userName: externalDeviceCredentials.UserName,
                    password: externalDeviceCredentials.Password);

                await externalDeviceClientV2.UpdateDeviceAsync(vapixDevice, request, ct).AwaitNvrRequestAsync();
                return true;
            }

            // Named arguments leave description and address at their defaults, matching the V2
            // branch above.
            var result = await storageClient.UpdateTunnelDeviceAsync(vapixDevice, cameraSerial, userName: externalDeviceCredentials.UserName, password: externalDeviceCredentials.Password, ct: ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Ok;
        }

        /// <summary>
        /// Used when no Device object is available. The VapixDevice is built synchronously from the
        /// connection info and credentials. This overload never checks for the V2 API and always
        /// deletes through the storage client.
        /// </summary>
        public async Task<bool> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            var result = await storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Ok;
        }

        public async Task<bool> DeleteStorageDeviceAsync(Device device, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(serial);

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The V2 path reports success once the delete completes without throwing. The legacy
            // path still needs a result of Ok.
            if (await apiService.IsApiAvailableAsync(device, ExternalDeviceApiId, ct, MinimumExternalDeviceApi).ConfigureAwait(false))
            {
                await externalDeviceClientV2.DeleteDeviceAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
                return true;
            }
            var result = await storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
            return result == NvrDeviceResult.Ok;
        }

        /// <summary>
        /// The share's path, user name and password come from the recorder's response, not from
        /// nvrShareCreationInfo. Callers should keep the returned password, since it may differ
        /// from the one they asked for.
        /// </summary>
        public async Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(nvrShareCreationInfo);

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            var createdShare = await storageClient.AddShareAsync(vapixDevice, nvrShareCreationInfo.Serial, nvrShareCreationInfo.Description, nvrShareCreationInfo.Password, nvrShareCreationInfo.Quota, ct).AwaitNvrRequestAsync();

            return new NvrNetworkShareInfo(createdShare.SharePath, createdShare.UserName, createdShare.Password);
        }

        /// <summary>
        /// Returns the client task directly, without async, and unlike the other methods it does
        /// not validate serial.
        /// </summary>
        public Task<bool> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, string serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo);
            Parameter.RequiresNotNull(credentials);

            VapixDevice vapixDevice = toVapixDeviceConverter.ToVapixDevice(connectionInfo, credentials);
            return storageClient.RemoveShareAsync(vapixDevice, serial, ct).AwaitNvrRequestAsync();
        }

        /// <summary>
        /// Rotates a share's password. A new random password is built from the existing share's
        /// serial, quota and user name and applied through UpdateShareAsync. The method returns the
        /// parameters used, so the caller gets the new password, or null if the update failed.
        /// </summary>
        public async Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(existingShare);

            Log.Info($"Preparing to update network share {existingShare.MacAddress} on NVR {device}.");

            // The GUID "N" format gives 32 hexadecimal digits with no hyphens or braces.
            // Description is passed as null.
            var shareUpdateInfo = new NvrNetworkShareParameters(
                serial: existingShare.MacAddress,
                quota: Convert.ToInt32(existingShare.QuotaSizeMB),
                description: null,
                userName: existingShare.UserName,
                password: Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

            // On failure, the caller gets null rather than an exception and must keep using the
            // old credentials.
            if (!await UpdateShareAsync(device, shareUpdateInfo, ct))
            {
                Log.Warn($"Failed to update share {existingShare.MacAddress} on NVR {device}.");
                return null;
            }

            Log.Info($"Successfully updated share {existingShare.MacAddress} on NVR {device}.");

            return shareUpdateInfo;
        }

        public async Task<bool> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(nvrNetworkShareParameters);

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            // The client's order differs from the parameter object's: the cancellation token comes
            // right after the serial, then quota, description, user name and password.
            return await storageClient.UpdateShareAsync(
                vapixDevice,
                nvrNetworkShareParameters.Serial,
                ct,
                nvrNetworkShareParameters.Quota,
                nvrNetworkShareParameters.Description,
                nvrNetworkShareParameters.UserName,
                nvrNetworkShareParameters.Password).AwaitNvrRequestAsync();
        }

        /// <summary>
        /// Returns null both when no share matches and when listing fails. This method takes no
        /// cancellation token and lists with CancellationToken.None.
        /// </summary>
        public async Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, string deviceSerial)
        {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial);

            NvrListedNetworkShareInfo existingShare = null;
            try
            {
                IReadOnlyList<NvrListedNetworkShareInfo> listedShares = await ListSharesAsync(device, CancellationToken.None);
                // The comparison is exact and case-sensitive. ListSharesAsync upper-cases MAC
                // values, so a lower-case deviceSerial never matches and the result is null.
                existingShare = listedShares.FirstOrDefault(share => share.MacAddress == deviceSerial);

                if (existingShare == null)
                    Log.Warn($"No network share found for {deviceSerial} on NVR {device}.");
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed get existing NVR network share for {deviceSerial} on NVR {device} - {e}");
            }

            return existingShare;
        }

        /// <summary>
        /// Any non-fatal failure, including the device conversion, is logged and turned into an
        /// empty list. Callers therefore cannot tell "no shares" from "listing failed".
        /// </summary>
        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            try
            {
                VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                var nvrNetworkShares = await storageClient.ListSharesAsync(vapixDevice, ct).AwaitNvrRequestAsync();
                return nvrNetworkShares.Select(ToListedNetworkShareInfo).ToReadOnlyList();
            }
            catch (Exception exception) when (exception.IsNotFatal())
            {
                Log.Warn($"Could not list shares, {exception}");
                return new List<NvrListedNetworkShareInfo>().AsReadOnly();
            }
        }

        public async Task<IReadOnlyCollection<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            // The API check runs before the conversion here, unlike in the other methods. Either
            // order yields the same VapixDevice for the branch taken below.
            bool isAvailable = await apiService.IsApiAvailableAsync(device, ExternalDeviceApiId, ct, MinimumExternalDeviceApi).ConfigureAwait(false);
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            if (isAvailable)
            {
                var externalDevices = await externalDeviceClientV2.ListDevicesAsync(vapixDevice, ct);
                // IDs are upper-cased so both branches report identifiers in the same case as the
                // legacy MAC addresses.
                return externalDevices.Select(d => new NvrListedStorageDevice(d.Id.ToUpperInvariant(), d.Address, d.Description)).ToReadOnlyList();
            }
            var devices = await ListStorageDevicesAsync(vapixDevice, ct);
            return devices.ToReadOnlyList();
        }

        /// <summary>
        /// Legacy listing through the storage client. MAC addresses are upper-cased so they compare
        /// the same way as the V2 IDs.
        /// </summary>
        private async Task<IReadOnlyCollection<NvrListedStorageDevice>> ListStorageDevicesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            var nvrStorageDevices = await storageClient.ListStorageDevicesAsync(vapixDevice, ct).AwaitNvrRequestAsync();
            return nvrStorageDevices.Select(nvrStorageDevice => new NvrListedStorageDevice(nvrStorageDevice.MacAddress.ToUpperInvariant(), nvrStorageDevice.Address, nvrStorageDevice.Description)).ToReadOnlyList();
        }

        /// <summary>
        /// Maps a client share to the listed form, upper-casing the MAC. Argument order: path, MAC,
        /// user name, description, quota MB, used MB.
        /// </summary>
        private static NvrListedNetworkShareInfo ToListedNetworkShareInfo(NvrListedNetworkShare share)
        {
            return new NvrListedNetworkShareInfo(share.Path, share.Mac.ToUpperInvariant(), share.UserName, share.Description, share.QuotaSizeMB, share.UsedSizeMB);
        }
    }
}
