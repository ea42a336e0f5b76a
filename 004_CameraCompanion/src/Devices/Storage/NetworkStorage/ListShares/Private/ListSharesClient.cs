using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;

namespace CameraCompanion.Devices.Storage.NetworkStorage.ListShares.Private
{
    /// <summary>
    /// Lists the shares of a recorder the program knows by address, through the recorder's storage
    /// API; the share name is the last part of each share's path. Other hosts give no contact, and
    /// the recorder's errors become the list errors the wizard tells apart (credentials first).
    /// </summary>
    internal class ListSharesClient : IListSharesClient
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IDeviceFactory deviceFactory;
        private readonly INvrStorageClientWrapper nvrStorageClientWrapper;

        public ListSharesClient(IDeviceConnectionInfoCache deviceConnectionInfoCache, IDeviceFactory deviceFactory, INvrStorageClientWrapper nvrStorageClientWrapper)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.deviceFactory = deviceFactory;
            this.nvrStorageClientWrapper = nvrStorageClientWrapper;
        }

        public async Task<IEnumerable<string>> ListSharesAsync(string address, string userName, string password)
        {
            var connectionInfo = await deviceConnectionInfoCache.TryGetDeviceUsingHostAsync(address);
            if (connectionInfo == null)
                throw new NoContactException($"No storage device known at {address}.");

            var device = deviceFactory.Create(connectionInfo.SerialNumber, new NetworkCredential(userName, password));
            try
            {
                var shares = await nvrStorageClientWrapper.ListSharesAsync(device, CancellationToken.None);
                return shares.Select(share => share.Path.Split('\\').Last()).ToList();
            }
            catch (NvrInvalidCredentialsException e)
            {
                throw new CredentialsException(e.Message, e);
            }
            catch (NvrNoContactException e)
            {
                throw new NoContactException(e.Message, e);
            }
            catch (NvrException e)
            {
                throw new ListSharesException(e.Message, e);
            }
        }
    }
}
