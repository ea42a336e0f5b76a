/*
 * Sends the web port to the addon as a single "WebPort:<n>" parameter over a stream that is
 * already open.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using CameraCompanion.RemoteAccess.Installation.Private.Net;

namespace CameraCompanion.RemoteAccess.Installation.Addons.Private
{
    internal class PortConfigurationService : IPortConfigurationService
    {
        private readonly IRemoteAccessParameterService remoteAccessParameterService;

        public PortConfigurationService(IRemoteAccessParameterService remoteAccessParameterService)
        {
            this.remoteAccessParameterService = remoteAccessParameterService;
        }

        public Task ConfigureAsync(IStreamWrapper stream, uint webPort, CancellationToken ct)
        {
            Parameter.RequiresNotNull(stream, nameof(stream));
            // Formatted with the invariant culture, so a webPort of 443 always becomes
            // "WebPort:443".
            var portParameter = String.Format(CultureInfo.InvariantCulture, "WebPort:{0}", webPort);
            return remoteAccessParameterService.SetParameterAsync(stream, portParameter, ct);
        }
    }
}
