/*
 * Exposes IPv6 status queries and enable/disable commands for an NVR. Each call converts the
 * Device into a VapixDevice, sends the request to the IPv6 client through
 * NvrClientCallsWrapper.AwaitNvrRequestAsync, and returns the result. Status reads are translated
 * from the Vapix NvrIpv6Status into the application's Ipv6Status. Reading a status of Unknown also
 * evicts the device's entry from the injected NVR IPv6 address cache, so this wrapper writes to
 * state shared through INvrIpv6AddressCache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ipv6;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using NvrIpv6Status = Axis.Vapix.Nvr.Ipv6.NvrIpv6Status;

namespace CameraCompanion.Wrappers.Vapix.Nvr.Ipv6.Private
{
    class NvrIpv6ClientWrapper : INvrIpv6ClientWrapper
    {
        private readonly IIpv6Client ipv6Client;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly INvrIpv6AddressCache nvrIpv6AddressCache;
        public NvrIpv6ClientWrapper(IIpv6Client ipv6Client, IToVapixDeviceConverter toVapixDeviceConverter, INvrIpv6AddressCache nvrIpv6AddressCache)
        {
            this.ipv6Client = ipv6Client;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.nvrIpv6AddressCache = nvrIpv6AddressCache;
        }

        public async Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            var ipv6Response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv6Client.GetIpv6InfoAsync(vapixDevice, ct, callTimeout));

            // An Unknown status drops the cached entry keyed by the device's Vapix address. The
            // response is still returned afterwards, with its address and a status mapped to
            // Unknown.
            if (ipv6Response.Ipv6Status == NvrIpv6Status.Unknown)
            {
                nvrIpv6AddressCache.RemoveCachedValue(vapixDevice.Address);
            }

            return new Ipv6Info(ToIpv6Status(ipv6Response.Ipv6Status), ipv6Response.Ipv6Address );
        }

        /// <summary>
        /// The bool from the client is returned unchanged; this wrapper adds no interpretation of
        /// it.
        /// </summary>
        public async Task<bool> EnableIpv6Async(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv6Client.EnableIpv6Async(vapixDevice, ct));
        }

        public async Task<bool> DisableIpv6Async(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);

            var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

            return await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv6Client.DisableIpv6Async(vapixDevice, ct));
        }
        /// <summary>
        /// Maps each of the four Vapix statuses to the application status of the same name. Any
        /// other value, such as an undefined integer cast to the enum, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static Ipv6Status ToIpv6Status(NvrIpv6Status status)
        {
            switch (status)
            {
                case NvrIpv6Status.Unknown:
                    return Ipv6Status.Unknown;
                case NvrIpv6Status.SupportedAndDisabled:
                    return Ipv6Status.SupportedAndDisabled;
                case NvrIpv6Status.SupportedAndEnabled:
                    return Ipv6Status.SupportedAndEnabled;
                case NvrIpv6Status.NotSupported:
                    return Ipv6Status.NotSupported;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }
    }
}
