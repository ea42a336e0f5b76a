/*
 * Asks the proxy provider which proxy would be used to reach a fixed destination. If one is
 * returned, it sends the addon three parameters in turn: an enable flag, the proxy host and the
 * proxy port. When no proxy is returned, nothing is sent to the addon.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.RemoteAccess.Installation.Private.Net;
using Common.Net;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class ProxyConfigurationService : IProxyConfigurationService
    {
        /// <summary>
        /// Used only to ask the provider which proxy applies; no request is made to this address
        /// here.
        /// </summary>
        private static readonly Uri DestinationUri = new Uri("https://www.camera-vendor.example");
        private const string Yes = "yes";
        /// <summary>
        /// nameof makes each key equal its own name, so the wire keys are "ProxyEnable",
        /// "ProxyHost" and "ProxyPort".
        /// </summary>
        private const string ProxyEnable = nameof(ProxyEnable);
        private const string ProxyHost = nameof(ProxyHost);
        private const string ProxyPort = nameof(ProxyPort);

        private readonly IProxyProvider proxyProvider;
        private readonly IRemoteAccessParameterService remoteAccessParameterService;

        public ProxyConfigurationService(IProxyProvider proxyProvider, IRemoteAccessParameterService remoteAccessParameterService)
        {
            this.proxyProvider = proxyProvider;
            this.remoteAccessParameterService = remoteAccessParameterService;
        }

        public async Task ConfigureAsync(IStreamWrapper stream, CancellationToken ct)
        {
            Parameter.RequiresNotNull(stream, nameof(stream));
            var proxyUri = await proxyProvider.TryGetProxyUriToUseAsync(DestinationUri, ct);

            Log.Info($"Setting Addon Proxy: '{proxyUri}'.");

            // A null result means no proxy, and no parameter is written.
            if (proxyUri != null)
            {
                await SetParameterAsync(stream, $"{ProxyEnable}:{Yes}", ct);
                await SetParameterAsync(stream, $"{ProxyHost}:{proxyUri.Host}", ct);
                await SetParameterAsync(stream, $"{ProxyPort}:{proxyUri.Port}", ct);
            }
        }

        private Task SetParameterAsync(IStreamWrapper stream, string parameter, CancellationToken ct)
        {
            return remoteAccessParameterService.SetParameterAsync(stream, parameter, ct);
        }
    }
}
