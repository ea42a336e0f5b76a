using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.Nvr;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private
{
    /// <summary>
    /// Lists the shares of a recorder the program knows by address, through the recorder's storage
    /// API; the share name is the last part of each share's path. Other hosts give no contact.
    /// </summary>
    internal class ListSharesClient : IListSharesClient
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrStorageService nvrStorageService;

        public ListSharesClient(IDeviceConnectionInfoCache deviceConnectionInfoCache, IDeviceFactory deviceFactory, INvrStorageService nvrStorageService)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.deviceFactory = deviceFactory;
            this.nvrStorageService = nvrStorageService;
        }

        public async Task<IEnumerable<string>> ListSharesAsync(string address, string userName, string password)
        {
            var connectionInfo = await deviceConnectionInfoCache.TryGetDeviceUsingHostAsync(address);
            if (connectionInfo == null)
                throw new NoContactException($"No storage device known at {address}.");

            // The recorder's storage service logs a failed listing and gives no shares.
            var device = deviceFactory.Create(connectionInfo.SerialNumber, new NetworkCredential(userName, password));
            var shares = await nvrStorageService.ListSharesAsync(device, CancellationToken.None);
            return shares.Select(share => share.Path.Split('\\').Last()).ToList();
        }
    }
}
