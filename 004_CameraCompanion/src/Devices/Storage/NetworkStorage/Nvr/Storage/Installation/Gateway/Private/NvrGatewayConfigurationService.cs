using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CameraCompanion.Common.Constants;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SecurityMode;
using Common.Net;
using Newtonsoft.Json;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Gateway.Private
{
    /// <summary>
    /// Talks to the gateway on the recorder (the recorder's address over the protocol of its
    /// connection, as the gateway certificate client does): lists the configured devices and adds
    /// cameras by serial number.
    /// </summary>
    internal class NvrGatewayConfigurationService : INvrGatewayConfigurationService
    {
        private const string DevicesEndpoint = "/gateway/devices";

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;
        private readonly IHttpClientWrapper httpClientWrapper;
        private readonly ITrustedDeviceCertificateCache trustedDeviceCertificateCache;

        public NvrGatewayConfigurationService(
            IDeviceConnectionInfoCache deviceConnectionInfoCache,
            IHttpClientWrapper httpClientWrapper,
            ITrustedDeviceCertificateCache trustedDeviceCertificateCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
            this.httpClientWrapper = httpClientWrapper;
            this.trustedDeviceCertificateCache = trustedDeviceCertificateCache;
        }

        public async Task<ClientResponse<IReadOnlyList<GatewayDevice>>> GetConfiguredDevicesAsync(Device nvrDevice, CancellationToken ct)
        {
            Uri uri = BuildUri(await deviceConnectionInfoCache.GetAsync(nvrDevice));
            try
            {
                string json = await httpClientWrapper.GetStringAsync(uri, nvrDevice.Credentials, ct);
                List<GatewayDevice> devices = JsonConvert.DeserializeObject<List<GatewayDevice>>(json) ?? new List<GatewayDevice>();
                return new ClientResponse<IReadOnlyList<GatewayDevice>>(devices);
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is JsonException)
            {
                Log.Warn($"Failed to read the gateway devices of {nvrDevice}. {exception}");
                return ClientResponse<IReadOnlyList<GatewayDevice>>.FailedResponse;
            }
        }

        public async Task<GatewayConfigurationResult> AddDevicesAsync(Device nvrDevice, IEnumerable<string> serialNumbers, CancellationToken ct)
        {
            var devices = new List<GatewayDevice>();
            foreach (string serialNumber in serialNumbers.ToList())
            {
                DeviceConnectionInfo info = await deviceConnectionInfoCache.GetAsync(serialNumber);
                string thumbprint = trustedDeviceCertificateCache.TryGetCertificate(serialNumber, out CertificateInfo certificate)
                    ? certificate.Thumbprint
                    : null;
                devices.Add(new GatewayDevice(serialNumber, info.Address, DefaultPorts.Http, DefaultPorts.Https, thumbprint));
            }

            if (devices.Count == 0)
                return GatewayConfigurationResult.Success;

            Uri uri = BuildUri(await deviceConnectionInfoCache.GetAsync(nvrDevice));
            try
            {
                Log.Info($"Adding {devices.Count} device(s) to the gateway of {nvrDevice}");
                using HttpResponseMessage response = await httpClientWrapper.PostStringAsync(
                    uri, nvrDevice.Credentials, JsonConvert.SerializeObject(devices), ct);
                return response.IsSuccessStatusCode ? GatewayConfigurationResult.Success : GatewayConfigurationResult.Failed;
            }
            catch (HttpRequestException exception)
            {
                Log.Warn($"Failed to add devices to the gateway of {nvrDevice}. {exception}");
                return GatewayConfigurationResult.Failed;
            }
        }

        private static Uri BuildUri(ConnectionInfo nvrConnectionInfo)
        {
            return new Uri(string.Format(CultureInfo.InvariantCulture, "{0}://{1}{2}", nvrConnectionInfo.Protocol, nvrConnectionInfo.Address, DevicesEndpoint));
        }
    }
}
