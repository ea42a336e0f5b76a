/*
 * Builds a UriBuilder for a device request, replacing the host with the address the tunnel address
 * handler returns for it when it has one; otherwise the given address is used. Protocol, port and
 * path pass through unchanged.
 */
namespace CameraCompanion.Net
{
    using Axis.Core.Contracts;
    using Axis.Vapix.Common.Net;
    using CameraCompanion.Common.Net;
    using System;

    /// <summary>
    /// Wrapper for <see cref="UriBuilder"/>.
    /// </summary>
    internal class CustomUriBuilderProvider : IUriBuilderProvider
    {
        private readonly ITunnelAddressHandler tunnelAddressHandler;

        public CustomUriBuilderProvider(ITunnelAddressHandler tunnelAddressHandler)
        {
            this.tunnelAddressHandler = tunnelAddressHandler;
        }

        public UriBuilder GetUriBuilder(string protocol, string address, int port, string path)
        {
            Parameter.RequiresNotNullOrWhiteSpace(protocol);
            Parameter.RequiresNotNullOrWhiteSpace(address);
            // Zero or negative ports throw before the tunnel lookup is made.
            Parameter.Requires(port > 0);
            Parameter.RequiresNotNullOrWhiteSpace(path);
            if (this.tunnelAddressHandler.TryGetAddress(address, out var newAddress))
            {
                return new UriBuilder(protocol, newAddress, port, path);
            }

            return new UriBuilder(protocol, address, port, path);
        }
    }
}
