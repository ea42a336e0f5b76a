using System;
using System.Globalization;
using System.Threading.Tasks;

using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Devices.Applications.NorraRiaAgent.Configuration.Private
{
    internal class DeploymentAgentRequestBuilder : IDeploymentAgentRequestBuilder
    {
        private const string AgentPort = "20001";
        private const string ProxyId = "proxy";
        private const string RegistrationId = "name";
        /// <summary>
        /// Doubled braces are string.Format escapes, so key proxy and value v give {"proxy" : "v"}.
        /// </summary>
        private const string PayloadFormat = "{{\"{0}\" : \"{1}\"}}";

        private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

        public DeploymentAgentRequestBuilder(IDeviceConnectionInfoCache deviceConnectionInfoCache)
        {
            this.deviceConnectionInfoCache = deviceConnectionInfoCache;
        }

        public async Task<Request> GetProxyRequestAsync(Device device)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            var uri = await GenerateUriAsync(device, DeploymentAgentApi.ProxyApi);
            // A read request has no body, so the Request default payload is used.
            return new Request(uri);
        }

        public async Task<Request> SetProxyRequestAsync(Device device, string proxy)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(proxy, nameof(proxy));

            var uri = await GenerateUriAsync(device, DeploymentAgentApi.ProxyApi);
            var payload = string.Format(CultureInfo.InvariantCulture, PayloadFormat, ProxyId, proxy);

            return new Request(uri, payload);
        }

        public async Task<Request> SetRegistrationRequestAsync(Device device, string name)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));

            var uri = await GenerateUriAsync(device, DeploymentAgentApi.RegistrationApi);
            var payload = string.Format(CultureInfo.InvariantCulture, PayloadFormat, RegistrationId, name);

            return new Request(uri, payload);
        }

        private async Task<Uri> GenerateUriAsync(Device device, string api)
        {
            var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(device);

            var requestAddress = string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}{2}", deviceConnectionInfo.Address, AgentPort, api);

            return new Uri(requestAddress);
        }
    }
}
