/*
 * Reads and toggles IPv6 on a Device through an injected IPv6 client, converting the Device to the
 * client's form before each call and awaiting the client task through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync. Reading the state also touches an injected address
 * cache: an Unknown status removes the entry keyed by the converted device's Address. The client's
 * status enum is mapped member by member onto Ipv6Status before it is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix;
using Axis.Vapix.Nvr.Ipv6;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Ipv6;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private {
    internal class NvrIpv6Service : INvrIpv6Service {

        private readonly IIpv6Client ipv6Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        /// <summary>
        /// Keyed by the converted device's Address; this class only removes entries from it and
        /// never adds or reads any.
        /// </summary>
        private readonly INvrIpv6AddressCache nvrIpv6AddressCache;

        public NvrIpv6Service( IIpv6Client ipv6Client,
                               IToVapixDeviceConverter toVapixDeviceConverter,
                               INvrIpv6AddressCache nvrIpv6AddressCache ) {
            this.ipv6Client = ipv6Client;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.nvrIpv6AddressCache = nvrIpv6AddressCache;
        }

        /// <summary>
        /// callTimeout is forwarded to the client as is, including when it is null.
        /// </summary>
        public async Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null) {
            Parameter.RequiresNotNull( device );

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                ipv6Client.GetIpv6InfoAsync( vapixDevice, ct, callTimeout ) );

            // Only an Unknown status evicts the cached address for this device; the response is
            // still returned afterwards, with Unknown mapped across.
            if (response.Ipv6Status == NvrIpv6Status.Unknown) {
                nvrIpv6AddressCache.RemoveCachedValue(vapixDevice.Address);
            }
            
            return new Ipv6Info( ToIpv6Status( response.Ipv6Status ), response.Ipv6Address);
        }

        public async Task<bool> EnableIpv6Async(Device device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            // The client's bool is returned unchanged; neither this method nor DisableIpv6Async
            // touches the address cache.
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                ipv6Client.EnableIpv6Async( vapixDevice, ct ) );
        }

        public async Task<bool> DisableIpv6Async(Device device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync( device );
            return await NvrClientCallsWrapper.AwaitNvrRequestAsync( 
                ipv6Client.DisableIpv6Async( vapixDevice, ct ) );
        }

        private static Ipv6Status ToIpv6Status(NvrIpv6Status status) {
            switch(status) {
                case NvrIpv6Status.Unknown:
                    return Ipv6Status.Unknown;
                case NvrIpv6Status.SupportedAndDisabled:
                    return Ipv6Status.SupportedAndDisabled;
                case NvrIpv6Status.SupportedAndEnabled:
                    return Ipv6Status.SupportedAndEnabled;
                case NvrIpv6Status.NotSupported:
                    return Ipv6Status.NotSupported;
                default:
                    // A value outside the four handled members, such as an integer cast to
                    // NvrIpv6Status, throws instead of falling back to Unknown.
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
