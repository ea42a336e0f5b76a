/*
 * Queries and changes the IPv6 setting of an NVR. Each operation builds its URI through the IPv6
 * request builder, sends it through the NVR web client with the device's credentials, and reads
 * the reply with NvrIpv6Parser. Reading the status turns failures into a status value instead of
 * an exception. Protocol errors mean NotSupported and also clear the device's entry in the IPv6
 * address cache, found through the connection info cache, while other NVR errors mean Unknown.
 * Enabling and disabling report failure as false.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ipv6
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Devices.Discovery;
    using CameraCompanion.Devices.Ipv6;

    /// <summary>
    /// NVR operations regarding IPv6 addresses.
    /// </summary>
    internal class NvrIpv6Client : INvrIpv6Client
    {
        private readonly INvrWebClient nvrWebClient;

        private readonly INvrIpv6RequestBuilder nvrIpv6RequestBuilder;

        /// <summary>
        /// Keyed by the device's connection address; the only use here is removing an entry after a
        /// protocol error.
        /// </summary>
        private readonly INvrIpv6AddressCache nvrIpv6AddressCache;

        private readonly IConnectionInfoCache connectionInfoCache;
        
        /// <summary>
        /// Used when the caller gives no timeout; only the read request passes a timeout, while
        /// enable and disable calls pass none.
        /// </summary>
        private static readonly TimeSpan DefaultIpv6CallTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Constructs an instance of <see cref="NvrIpv6Client"/>.
        /// </summary>
        /// <param name="nvrWebClient">Used to make web requests for NVR media.</param>
        /// <param name="nvrIpv6RequestBuilder">Used to create IPv6 NVR URI requests.</param>
        /// <param name="nvrIpv6AddressCache">Cache for IPv6 addresses for NVR devices.</param>
        /// <param name="connectionInfoCache">Cache for connection info for NVR devices.</param>
        public NvrIpv6Client(INvrWebClient nvrWebClient, INvrIpv6RequestBuilder nvrIpv6RequestBuilder, INvrIpv6AddressCache nvrIpv6AddressCache, IConnectionInfoCache connectionInfoCache)
        {
            this.nvrWebClient = nvrWebClient;
            this.nvrIpv6RequestBuilder = nvrIpv6RequestBuilder;
            this.nvrIpv6AddressCache = nvrIpv6AddressCache;
            this.connectionInfoCache = connectionInfoCache;
        }
        
        /// <inheritdoc />
        public async Task<NvrGetIpv6AddressResponse> TryGetIpv6AddressAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            NvrGetIpv6AddressResponse ipv6AddressResponse;
            // A null callTimeout falls back to five seconds. GetIpv6StatusAsync never passes one,
            // so it always uses five seconds.
            TimeSpan timeout = callTimeout ?? DefaultIpv6CallTimeout;
            
            try
            {
                var uri = await this.nvrIpv6RequestBuilder.CreateGetIpv6AddressRequestAsync(device);
                var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct, timeout).ConfigureAwait(false);

                // Enabled counts as true only when its text is exactly yes, so any other value
                // marks IPv6 as NotSupported even though the call itself succeeded.
                bool isEnabled = NvrIpv6Parser.ParseEnabledElementFromGetIpv6AddressResponse(response);
                var ipv6Status = isEnabled ? Ipv6Status.Supported : Ipv6Status.NotSupported;
                
                string ipv6Address = NvrIpv6Parser.ParseIpv6LinkLocalAddressElementFromGetIpv6AddressResponse(response);

                // A missing link-local address becomes an empty string, so this response never
                // carries a null address.
                ipv6AddressResponse = new NvrGetIpv6AddressResponse(ipv6Status, ipv6Address ?? string.Empty);
            }
            catch (NvrProtocolException nvrProtocolException)
            {
                // A protocol error is taken as the device not offering the IPv6 endpoint. The
                // cached IPv6 address for its connection address is dropped and NotSupported is
                // returned.
                Log.Warn($"It is likely that IPv6 is not supported on device {device}, {nvrProtocolException}.");
                string ipAddress = this.connectionInfoCache.GetConnectionInfo(device).Address;
                this.nvrIpv6AddressCache.RemoveCachedValue(ipAddress);
            
                ipv6AddressResponse = new NvrGetIpv6AddressResponse(Ipv6Status.NotSupported, string.Empty);
            }
            catch (NvrException nvrException)
            {
                // Any other NVR error leaves support undecided, so the result is Unknown and the
                // cache is left alone. Exceptions of other types are not caught and reach the
                // caller.
                Log.Warn($"Failed to check if IPv6 is supported on device {device}, {nvrException}.");
                ipv6AddressResponse = new NvrGetIpv6AddressResponse(Ipv6Status.Unknown, string.Empty);
            }

            return ipv6AddressResponse;
        }
        
        /// <inheritdoc />
        public async Task<Ipv6Status> GetIpv6StatusAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            
            // Only the status is kept; the address part of the reply is discarded.
            var ipv6AddressResponse = await this.TryGetIpv6AddressAsync(device, ct).ConfigureAwait(false);
            
            return ipv6AddressResponse.Ipv6Status;
        }

        /// <inheritdoc />
        public async Task<bool> EnableIPv6AddressAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Log.Debug($"Attempting to enable IPv6 on NVR {device}.");
            
            try
            {
                var uri = await this.nvrIpv6RequestBuilder.CreateEnableIpv6AddressRequestAsync(device);
                var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct).ConfigureAwait(false);
                
                // Success is judged from the general status in the reply. An NvrException from
                // building, sending or parsing becomes false instead.
                return NvrIpv6Parser.ParseEnableIpv6AddressResponse(response);
            }
            catch (NvrException)
            {
                Log.Warn($"Unable to enable IPv6 address on NVR {device}.");

                return false;
            }
        }

        /// <inheritdoc />
        public async Task<bool> DisableIPv6AddressAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            
            try
            {
                var uri = await this.nvrIpv6RequestBuilder.CreateDisableIpv6AddressRequestAsync(device);
                var response = await this.nvrWebClient.GetNvrStringAsync(uri, device.Credentials, ct).ConfigureAwait(false);
                
                // Disabling reads its reply with the same parser as enabling, so true means the
                // general status came back as None.
                return NvrIpv6Parser.ParseEnableIpv6AddressResponse(response);
            }
            catch (NvrException)
            {
                Log.Warn($"Unable to disable IPv6 address on NVR {device}");

                return false;
            }
        }
    }
}
