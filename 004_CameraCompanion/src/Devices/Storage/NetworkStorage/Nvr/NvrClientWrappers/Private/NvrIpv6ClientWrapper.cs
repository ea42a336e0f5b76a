/*
 * Reads and toggles IPv6 on an NVR through an IPv6 client, converting the Device first and
 * translating VAPIX failures via NvrClientCallsWrapper. Reading the status also maintains an IPv6
 * address cache: an Unknown status evicts the cached entry for that device's address. The client's
 * NvrIpv6Status is mapped one-to-one onto Ipv6Status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Vapix.Nvr.Ipv6;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;


namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers.Private
{
	internal class NvrIpv6ClientWrapper : INvrIpv6ClientWrapper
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

			// callTimeout is forwarded as given, so null is passed through to the client
			// unchanged.
			var response = await NvrClientCallsWrapper.AwaitNvrRequestAsync(ipv6Client.GetIpv6InfoAsync(vapixDevice, ct, callTimeout));
			
			// When the status comes back Unknown, the cached value keyed by vapixDevice.Address is
			// removed; the Unknown result is still returned afterwards.
			if (response.Ipv6Status == NvrIpv6Status.Unknown)
			{
				nvrIpv6AddressCache.RemoveCachedValue(vapixDevice.Address);
			}

			return new Ipv6Info(ToIpv6Status(response.Ipv6Status), response.Ipv6Address);
		}

		public async Task<bool> EnableIpv6Async(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await NvrClientCallsWrapper.AwaitNvrRequestAsync<bool>(ipv6Client.EnableIpv6Async(vapixDevice, ct));
		}

		public async Task<bool> DisableIpv6Async(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);

			return await NvrClientCallsWrapper.AwaitNvrRequestAsync<bool>(ipv6Client.DisableIpv6Async(vapixDevice, ct));
		}

		/// <summary>
		/// Maps each of the four known NvrIpv6Status values to the same-named Ipv6Status. Any other
		/// value throws ArgumentOutOfRangeException, which also escapes GetIpv6InfoAsync after the
		/// cache step has run.
		/// </summary>
		private static Ipv6Status ToIpv6Status(NvrIpv6Status status)
		{
			if (status == NvrIpv6Status.Unknown)
			{
				return Ipv6Status.Unknown;
			}

			if (status == NvrIpv6Status.SupportedAndDisabled)
			{
				return Ipv6Status.SupportedAndDisabled;
			}

			if (status == NvrIpv6Status.SupportedAndEnabled)
			{
				return Ipv6Status.SupportedAndEnabled;
			}

			if (status == NvrIpv6Status.NotSupported)
			{
				return Ipv6Status.NotSupported;
			}

			throw new ArgumentOutOfRangeException(nameof(status), status, null);
		}
	}
}
