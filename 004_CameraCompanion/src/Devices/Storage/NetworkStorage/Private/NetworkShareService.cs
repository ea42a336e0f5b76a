/*
 * Performs network share operations on a camera through IShareClient: test, add, modify, remove,
 * bind, unbind and list. Each method checks its device argument and converts the Device to its
 * VAPIX form with IToVapixDeviceConverter. It then passes the share fields to the client and
 * returns the client's result. Listing also consults the device attributes store for network
 * storage support, and the connectivity service when the device cannot be contacted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Private
{
    [SuppressMessage("Interoperability", "CA1416:PC Specific Code", Justification = "Client-specific program.")]
    internal class NetworkShareService : INetworkShareService
    {
        private readonly IShareClient shareClient;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IConnectivityService connectivityService;
        private readonly IDeviceAttributesStore staticDeviceInfoCache;

        public NetworkShareService(IShareClient shareClient, IToVapixDeviceConverter toVapixDeviceConverter, IConnectivityService connectivityService, IDeviceAttributesStore staticDeviceInfoCache)
        {
            this.shareClient = shareClient;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.connectivityService = connectivityService;
            this.staticDeviceInfoCache = staticDeviceInfoCache;
        }

        /// <summary>
        /// Test the network share (setup) on the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<NetworkShareTestResult> TestNetworkShareAsync(Device device, NetworkShareInfo networkShare, CancellationToken cancellationToken)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNull(networkShare, nameof(networkShare));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // All five share fields, including the password, are passed individually in the order
            // nice name, address, share name, user name, password.
            return await shareClient.TestNetworkStorageAsync(vapixDevice, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, cancellationToken);
        }

        /// <summary>
        /// Bind the network share (setup) to the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<string> BindNetworkShareAsync(Device device, string shareId, bool autoMount = false)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // This method takes no token, so binding runs with CancellationToken.None and the
            // caller cannot cancel it. autoMount defaults to false.
            return await shareClient.BindNetworkShareAsync(vapixDevice, shareId, CancellationToken.None, autoMount);
        }

        /// <summary>
        /// Unbind the network share (setup) from the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task UnbindNetworkShareAsync(Device device, string shareId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            await shareClient.UnbindNetworkShareAsync(vapixDevice, shareId, ct);
        }

        /// <summary>
        /// Add a network share (setup) to the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<string> ConnectNetworkShareAsync(Device device, NetworkShareInfo networkShare, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // The returned string comes straight from the client, and this class does not inspect
            // it.
            return await shareClient.AddNetworkShareAsync(vapixDevice, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, ct);
        }

        /// <summary>
        /// Remove the network share (setup) from the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<string> RemoveNetworkShareAsync(Device device, string shareId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            return await shareClient.RemoveNetworkShareAsync(vapixDevice, shareId, ct);
        }

        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<string> ModifyNetworkShareAsync(Device device, string shareId, NetworkShareInfo networkShare, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(shareId, nameof(shareId));
            Parameter.RequiresNotNull(networkShare, nameof(networkShare));

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
            // shareId selects the existing share, and every field of networkShare is sent as is,
            // including a null password.
            return await shareClient.ModifyNetworkShareAsync(vapixDevice, shareId, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, ct);
        }

        /// <summary>
        /// Lists available network shares (setups) on the given device.
        /// This call requires credentials defined on the given device.
        /// </summary>
        /// <exception cref="VapixException"></exception>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Validated by parameter call.")]
        public async Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Debug($"Retrieving network shares for {device}.");
            // Attributes are read for the camera product type. A device without network storage
            // support gets an empty sequence, and no share request is sent to it.
            var info = await staticDeviceInfoCache.GetDeviceAttributesAsync(device, ProductType.Camera).ConfigureAwait(false);
            if (!info.HasNetworkStorageSupport)
            {
                Log.Debug($"{device} is missing support for network storage.");
                return Enumerable.Empty<NetworkShare>();
            }

            try
            {
                // Both the conversion and the list call sit inside the try, so a
                // NoContactException from either reaches the handler below.
                var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
                return await shareClient.ListNetworkSharesAsync(vapixDevice, ct);
            }
            catch (NoContactException noContactException)
            {
                Log.Warn($"No contact when retrieving network shares for {device}. Checking connectivity.");
                // The connectivity check tells two cases apart. If the device is reachable, the
                // failure is reported as a DeviceDiskException. Otherwise the original
                // NoContactException is thrown again.
                var connectivity = await connectivityService.CheckConnectivityAsync(ProductType.Camera, device, ct);
                if (connectivity == ConnectivityResult.Ok)
                {
                    throw new Disks.DeviceDiskException($"Network shares could not be retrieved for {device}. Connection to device is OK.");
                }

                throw noContactException;
            }
        }
    }
}
