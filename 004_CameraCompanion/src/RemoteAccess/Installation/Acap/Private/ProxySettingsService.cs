/*
 * Points the device's ACAP at the host's proxy, if there is one. The proxy provider is asked which
 * proxy applies to a fixed HTTPS destination. When it returns none, nothing is written; otherwise
 * the enable flag, host and port are set on the device in one parameter request.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap.Private
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    using CameraCompanion.Devices;
    using CameraCompanion.Wrappers.Vapix.Param;

    using Axis.Core.Logging;
    using Axis.Vapix.Parameters;

    using global::Common.Net;

    internal class ProxySettingsService : IProxySettingsService
    {
        private const string Yes = "yes";
        private readonly IProxyProvider proxyProvider;
        private readonly IParamClientWrapper paramClientWrapper;

        public ProxySettingsService(IProxyProvider proxyProvider, IParamClientWrapper paramClientWrapper)
        {
            this.proxyProvider = proxyProvider;
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task SetAcapProxySettingsAsync(Device device, CancellationToken ct)
        {
            var proxyUri = await this.proxyProvider.TryGetProxyUriToUseAsync(DestinationUri, ct);
            if (proxyUri != null)
            {
                await this.SetAcapProxySettingsAsync(device, proxyUri, ct);
            }
        }

        private async Task SetAcapProxySettingsAsync(Device device, Uri proxyUri, CancellationToken ct)
        {
            Log.Info($"Configuring Remote Access ACAP to use proxy {proxyUri} on {device}");

            // The port is formatted with the invariant culture so it is written as plain digits,
            // for example 8080, regardless of locale; a proxy URI without an explicit port yields
            // its scheme default, such as 80 for http.
            var proxySettings = new NameValueCollection
            {
                { RemoteAccess.ProxyEnable, Yes },
                { RemoteAccess.ProxyHost, proxyUri.Host },
                { RemoteAccess.ProxyPort, proxyUri.Port.ToString(CultureInfo.InvariantCulture) }
            };

            await this.paramClientWrapper.SetParametersAsync(device, proxySettings, ct);
        }

        private static readonly Uri DestinationUri = new Uri("https://www.vendor.example");
    }
}
