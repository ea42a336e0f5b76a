using System;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.RemoteAccess.Private
{
    /// <summary>
    /// A device is remote when it is reached through a tunnel, or at a host name under the remote
    /// access top-level domain (setting "remote", e.g. "{serial}.remote"). Devices whose
    /// connection is not known yet count as local in the synchronous checks.
    /// </summary>
    internal class RemoteAccessInformationService : IRemoteAccessInformationService
    {
        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IRemoteAccessTopLevelDomainNameSetting topLevelDomainNameSetting;

        public RemoteAccessInformationService(IDeviceConnectionInfoCache deviceConnectionInfoCache, IRemoteAccessTopLevelDomainNameSetting topLevelDomainNameSetting)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.topLevelDomainNameSetting = topLevelDomainNameSetting;
        }

        public bool IsRemote(Device device) => IsRemoteSerial(device.SerialNumber);

        public bool IsRemote(Camera camera) => IsRemoteSerial(camera.SerialNumber);

        public async Task<bool> IsRemoteAsync(Device device) => IsRemote(await deviceConnectionInfoCache.GetAsync(device));

        public Task<bool> IsRemoteAsync(Camera camera) => IsRemoteAsync(camera.Device);

        public bool IsRemoteAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            var host = Uri.TryCreate(address, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : address.Split(':')[0];
            return host.TrimEnd('.').EndsWith("." + topLevelDomainNameSetting.Value, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsRemoteSerial(string serialNumber)
        {
            if (!deviceConnectionInfoCache.HasConnectionInfo(serialNumber))
            {
                return false;
            }

            var connection = deviceConnectionInfoCache.GetAsync(serialNumber);
            return connection.Status == TaskStatus.RanToCompletion && IsRemote(connection.Result);
        }

        private bool IsRemote(DeviceConnectionInfo connectionInfo)
            => connectionInfo != null && (connectionInfo.Tunnel != null || IsRemoteAddress(connectionInfo.Address));
    }
}
