/*
 * Connects the application's Device and connection records to the NVR storage client. Each public
 * method checks its arguments and turns its target into a VapixDevice. Most then send one storage
 * request through NvrClientCallsWrapper.AwaitNvrRequestAsync and map the reply to a Boolean or to
 * the application's own share and storage-device types. A VapixDevice comes either from the
 * injected converter, for a Device, or from CreateVapixDevice, built straight from a
 * ConnectionInfo and a NetworkCredential, which is why most operations exist in both forms. MAC
 * addresses in listed shares and storage devices are upper-cased, so callers such as
 * TryGetExistingShareAsync can match them against serials. No state is kept beyond the two
 * injected dependencies, so calls do not depend on each other's order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Nvr.Storage;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using Common.Extensions;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
    internal class NvrStorageClientWrapper : INvrStorageClientWrapper
    {
        #region fields
        /// <summary>
        /// Performs every request to the recorder's storage API; each public method ends in one of
        /// its calls.
        /// </summary>
        private readonly IStorageClient       storageClient;
        /// <summary>
        /// Resolves a Device into the VapixDevice the storage client needs; only the Device
        /// overloads use it, while the ConnectionInfo overloads build one themselves.
        /// </summary>
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        #endregion

        #region construction
        /// <summary>
        /// Both dependencies are stored as given and shared by every call on this instance.
        /// </summary>
        public NvrStorageClientWrapper(IStorageClient storageClient, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.storageClient = storageClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Registers serial as a storage device on the recorder behind device, with a fixed
        /// description. The recorder's result is collapsed to a Boolean: only
        /// NvrDeviceResult.Success gives true, and every other result gives false, so callers
        /// cannot tell failure kinds apart.
        /// </summary>
        public async Task<Boolean> CreateStorageDeviceAsync(Device device, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace (serial, nameof(serial));

            Log.Info($"NVR: Creating NVR device {serial} on {device}");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                            (
                                                storageClient.CreateStorageDeviceAsync
                                                                (
                                                                    vapixDevice,
                                                                    serial, 
                                                                    "Created by Camera Companion",
                                                                    ct 
                                                                )
                                            );
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Creates a tunnel device for a camera on the recorder. The credential is split into user
        /// name and password because the storage client takes them as separate strings.
        /// cameraAddress must be non-blank here, since it is what the tunnel is created for.
        /// </summary>
        public async Task<Boolean> CreateTunnelDeviceAsync(Device device, String cameraSerial, NetworkCredential tunnelCredentials,
                                                            String cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device,             nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace (cameraSerial,       nameof(cameraSerial));
            Parameter.RequiresNotNull           (tunnelCredentials,  nameof(tunnelCredentials));
            Parameter.RequiresNotNullOrWhiteSpace (cameraAddress,      nameof(cameraAddress));

            Log.Info($"NVR: Creating NVR device {cameraSerial} on {device}");
            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                            (
                                                storageClient.CreateTunnelDeviceAsync
                                                                (   vapixDevice, 
                                                                    cameraSerial, 
                                                                    "Created by Camera Companion",
                                                                    tunnelCredentials.UserName,
                                                                    tunnelCredentials.Password,
                                                                    cameraAddress,
                                                                    ct
                                                                )
                                            );
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Same request shape as CreateTunnelDeviceAsync but sent as an update; cameraAddress has
        /// no check here and is forwarded as is, even when null or blank. The description sent is
        /// the same fixed text used on creation.
        /// </summary>
        public async Task<Boolean> UpdateTunnelDeviceAsync(Device device, String cameraSerial, NetworkCredential tunnelCredentials,
                                                            String cameraAddress, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device,             nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace (cameraSerial,       nameof(cameraSerial));
            Parameter.RequiresNotNull           (tunnelCredentials,  nameof(tunnelCredentials));

            Log.Info($"NVR: Updating NVR device {cameraSerial} on {device}");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                            (
                                                storageClient.UpdateTunnelDeviceAsync
                                                                (   vapixDevice, 
                                                                    cameraSerial, 
                                                                    "Created by Camera Companion",
                                                                    tunnelCredentials.UserName,
                                                                    tunnelCredentials.Password,
                                                                    cameraAddress,
                                                                    ct
                                                                )
                                            );
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Reuses the storage client's tunnel update but passes null in the two places where
        /// UpdateTunnelDeviceAsync passes the description and the camera address. Only the serial
        /// and the credential carry values, which is how this method differs from the full update.
        /// </summary>
        public async Task<Boolean> UpdatePasswordOnTunnelDeviceAsync(Device device, String cameraSerial, NetworkCredential tunnelCredentials,
                                                                    CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device,            nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace (cameraSerial,      nameof(cameraSerial));
            Parameter.RequiresNotNull           (tunnelCredentials, nameof(tunnelCredentials));

            Log.Info($"NVR: Updating password on NVR device {cameraSerial} on {device}");

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                            (
                                                storageClient.UpdateTunnelDeviceAsync
                                                                (vapixDevice, 
                                                                cameraSerial, 
                                                                null,
                                                                tunnelCredentials.UserName,
                                                                tunnelCredentials.Password,
                                                                null,
                                                                ct)
                                            );

            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Deletes a storage device when only an address and credentials are known, with no Device
        /// object; the VapixDevice is built locally instead of going through the converter.
        /// </summary>
        public async Task<Boolean> DeleteStorageDeviceAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, 
                                                            String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull           (credentials,    nameof(credentials));
            Parameter.RequiresNotNullOrWhiteSpace (serial,         nameof(serial));

            VapixDevice vapixDevice = CreateVapixDevice(connectionInfo, credentials);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct)
                                        );
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Device form of the delete; it differs from the overload above only in how the
        /// VapixDevice is obtained, and both report true only on NvrDeviceResult.Success.
        /// </summary>
        public async Task<Boolean> DeleteStorageDeviceAsync(Device device, String serial, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace (serial, nameof(serial));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrDeviceResult result = 
                await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.DeleteStorageDeviceAsync(vapixDevice, serial, ct)
                                        );
            return result == NvrDeviceResult.Success;
        }

        /// <summary>
        /// Creates a network share on the recorder from the given serial, description, password and
        /// quota. It returns only the share path, user name and password from the reply, which is
        /// what a caller needs to mount the share.
        /// </summary>
        public async Task<NvrNetworkShareInfo> AddShareAsync(Device device, NvrNetworkShareParameters nvrShareCreationInfo, CancellationToken ct)
        {
            Parameter.RequiresNotNull           (device, nameof(device));
            Parameter.RequiresNotNull           (nvrShareCreationInfo, nameof(nvrShareCreationInfo));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            NvrNetworkShare share = 
            await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.AddShareAsync
                                            (
                                                vapixDevice, 
                                                nvrShareCreationInfo.Serial, 
                                                nvrShareCreationInfo.Description,
                                                nvrShareCreationInfo.Password, 
                                                nvrShareCreationInfo.Quota, 
                                                ct
                                            )
                                        );
            return new NvrNetworkShareInfo(share.SharePath, share.UserName, share.Password);
        }

        /// <summary>
        /// Not marked async: it returns the wrapper's task directly, so if a parameter check
        /// throws, the exception surfaces at the call itself rather than in the returned task.
        /// serial is passed on without a blank check.
        /// </summary>
        public Task<Boolean> RemoveShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, String serial,
                                            CancellationToken ct)
        {
            Parameter.RequiresNotNull           (connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull           (credentials,    nameof(credentials));

            VapixDevice vapixDevice = CreateVapixDevice(connectionInfo, credentials);

            return NvrClientCallsWrapper.AwaitNvrRequestAsync
                                                (
                                                    storageClient
                                                        .RemoveShareAsync(vapixDevice, serial, ct)
                                                );
        }

        /// <summary>
        /// Rotates a share's password. It builds new parameters from the listed share's MAC
        /// address, its quota converted to Int32, a null, its existing user name and a fresh
        /// password, then sends them through UpdateShareAsync. The password is a Guid in "N"
        /// format: 32 hexadecimal digits with no hyphens or braces. A quota outside the Int32 range
        /// makes Convert.ToInt32 throw an OverflowException before any request is sent.
        /// </summary>
        public async Task<NvrNetworkShareParameters> CreateUpdatedNvrNetworkShareAsync(Device device, NvrListedNetworkShareInfo existingShare,
                                                                                        CancellationToken ct)
        {
            Parameter.RequiresNotNull(device,        nameof(device));
            Parameter.RequiresNotNull(existingShare, nameof(existingShare));

            Log.Info($"Preparing to update network share {existingShare.MacAddress} on NVR {device}.");

            NvrNetworkShareParameters shareUpdateInfo
                                       = new NvrNetworkShareParameters(existingShare.MacAddress, 
                                                                       Convert.ToInt32(existingShare.QuotaSizeMB),
                                                                       null, existingShare.UserName,
                                                                       Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

            // The returned parameters, including the new password, are handed back only when the
            // recorder reported success.
            if (!await UpdateShareAsync(device, shareUpdateInfo, ct))
            {
                // The log entry and the exception carry the same text, so the failure is recorded
                // even if a caller swallows the exception.
                Log.Warn($"Failed to update share {existingShare.MacAddress} on NVR {device}.");
                throw new InvalidOperationException($"Failed to update share {existingShare.MacAddress} on NVR {device}.");
            }

            // Reached only after the recorder reported success, so the returned object holds the
            // password now in force on the share.
            Log.Info($"Successfully updated share {existingShare.MacAddress} on NVR {device}.");

            return shareUpdateInfo;
        }

        /// <summary>
        /// Sends every field of the parameters as an update. The storage client takes the
        /// cancellation token third, before quota, description, user name and password, an order
        /// that differs from AddShareAsync. The Boolean comes straight from the wrapper, with no
        /// mapping in this method.
        /// </summary>
        public async Task<Boolean> UpdateShareAsync(Device device, NvrNetworkShareParameters nvrNetworkShareParameters,
                                                    CancellationToken ct)
        {
            Parameter.RequiresNotNull(device,                     nameof(device));
            Parameter.RequiresNotNull(nvrNetworkShareParameters,  nameof(nvrNetworkShareParameters));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.UpdateShareAsync(vapixDevice, nvrNetworkShareParameters.Serial, ct,
                                                nvrNetworkShareParameters.Quota, nvrNetworkShareParameters.Description,
                                                nvrNetworkShareParameters.UserName, nvrNetworkShareParameters.Password)
                                        );
        }

        /// <summary>
        /// ConnectionInfo form of the share update. Like RemoveShareAsync it is not async and
        /// returns the wrapper's task unchanged, and it builds the VapixDevice inline.
        /// </summary>
        public Task<Boolean> UpdateShareAsync(ConnectionInfo connectionInfo, NetworkCredential credentials, 
                                                NvrNetworkShareParameters nvrNetworkShareParameters, CancellationToken ct)
        {
            Parameter.RequiresNotNull(connectionInfo,             nameof(connectionInfo));
            Parameter.RequiresNotNull(credentials,                nameof(credentials));
            Parameter.RequiresNotNull(nvrNetworkShareParameters,  nameof(nvrNetworkShareParameters));

            return NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.UpdateShareAsync
                                                            (CreateVapixDevice(connectionInfo, credentials), 
                                                                nvrNetworkShareParameters.Serial, ct,
                                                                nvrNetworkShareParameters.Quota,
                                                                nvrNetworkShareParameters.Description,
                                                                nvrNetworkShareParameters.UserName,
                                                                nvrNetworkShareParameters.Password)
                                        );
        }


        /// <summary>
        /// Looks up the share whose MAC address equals deviceSerial, returning null both when no
        /// share matches and when listing fails with a VapixException. Callers therefore cannot
        /// tell "absent" from "unreachable" by the result alone; both cases are only logged.
        /// Exceptions of other types are not caught and reach the caller.
        /// </summary>
        public async Task<NvrListedNetworkShareInfo> TryGetExistingShareAsync(Device device, String deviceSerial)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(deviceSerial, nameof(deviceSerial));

            NvrListedNetworkShareInfo existingShare = null;

            try
            {
                // Passes CancellationToken.None, so this lookup cannot be cancelled by the caller;
                // the method takes no token of its own.
                IReadOnlyList<NvrListedNetworkShareInfo> shares = await ListSharesAsync(device, CancellationToken.None);

                // Find our share in the list.
                // The mac address of a Device and its storage device/share is the same.
                existingShare = shares.FirstOrDefault(share => share.MacAddress == deviceSerial);

                if (existingShare == null)
                {
                    Log.Warn($"No network share found for {deviceSerial} on NVR {device}.");
                }
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed get existing NVR network share for {deviceSerial} on NVR {device} - {e}");
            }

            return existingShare;
        }

        /// <summary>
        /// Lists the recorder's shares and maps each one through ToListedNetworkShareInfo, so MAC
        /// addresses come back upper-cased.
        /// </summary>
        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return (await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                                (
                                                    storageClient.ListSharesAsync(vapixDevice, ct)
                                                ))
                                                    .Select(ToListedNetworkShareInfo)
                                                    .ToReadOnlyList();
        }

        /// <summary>
        /// ConnectionInfo form of the share listing, with the same mapping as the Device form; only
        /// the way the VapixDevice is obtained differs.
        /// </summary>
        public async Task<IReadOnlyList<NvrListedNetworkShareInfo>> ListSharesAsync(ConnectionInfo connectionInfo,
                                                                            NetworkCredential credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull (connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull (credentials,    nameof(credentials));

            VapixDevice vapixDevice = CreateVapixDevice(connectionInfo, credentials);

            return (await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                        (
                                            storageClient.ListSharesAsync(vapixDevice, ct)
                                        ))
                                        .Select(ToListedNetworkShareInfo)
                                        .ToReadOnlyList();
        }

        /// <summary>
        /// Resolves the Device and delegates to the private overload, which holds the request and
        /// the mapping shared by both public forms.
        /// </summary>
        public async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await ListStorageDevicesAsync(vapixDevice, ct);
        }


        /// <summary>
        /// Builds the VapixDevice from the address and credentials and delegates to the same
        /// private overload as the Device form.
        /// </summary>
        public async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(ConnectionInfo connectionInfo,
                                                                    NetworkCredential credentials,
                                                                    CancellationToken ct)
        {
            Parameter.RequiresNotNull (connectionInfo, nameof(connectionInfo));
            Parameter.RequiresNotNull (credentials,    nameof(credentials));

            VapixDevice vapixDevice = CreateVapixDevice (connectionInfo, credentials);

            return await ListStorageDevicesAsync(vapixDevice, ct);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns a Select projection that is never materialized, so the mapping runs again each
        /// time a caller enumerates the result. Each MAC address is upper-cased, matching the share
        /// listing; "a1b2c3" becomes "A1B2C3".
        /// </summary>
        private async Task<IEnumerable<NvrListedStorageDevice>> ListStorageDevicesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {

            return (await NvrClientCallsWrapper.AwaitNvrRequestAsync
                                            (
                                                storageClient.ListStorageDevicesAsync(vapixDevice, ct)
                                            ))
                                                .Select(nvrStorageDevice => new NvrListedStorageDevice(  nvrStorageDevice.MacAddress.ToUpperInvariant(),
                                                                                                        nvrStorageDevice.Address,
                                                                                                        nvrStorageDevice.Description));
        }

        /// <summary>
        /// Builds a VapixDevice straight from address, port, credential and security mode, with
        /// null for the last constructor argument. It is used by every ConnectionInfo overload in
        /// place of the converter.
        /// </summary>
        private static VapixDevice CreateVapixDevice(ConnectionInfo connectionInfo, NetworkCredential credentials)
        {
            return new VapixDevice
            (
                connectionInfo.Address,
                connectionInfo.Port,
                credentials,
                connectionInfo.SecurityMode,
                null
            );
        }

        /// <summary>
        /// Copies a listed share into the application's type unchanged except for the MAC address,
        /// which is upper-cased with invariant culture so the result does not vary with the
        /// machine's locale.
        /// </summary>
        private static NvrListedNetworkShareInfo ToListedNetworkShareInfo(NvrListedNetworkShare share)
        {
            return new NvrListedNetworkShareInfo(   share.Path,
                                                    share.Mac.ToUpperInvariant(), 
                                                    share.UserName,
                                                    share.Description, 
                                                    share.QuotaSizeMB, 
                                                    share.UsedSizeMB);
        }
        #endregion
    }
}
