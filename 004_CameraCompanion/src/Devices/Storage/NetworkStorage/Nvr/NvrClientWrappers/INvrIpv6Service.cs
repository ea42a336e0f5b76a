/*
 * Reads an NVR's IPv6 info with an optional call timeout, and turns IPv6 on or off. The enable and
 * disable calls return a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Ipv6;
using CameraCompanion.Devices.Ipv6;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrIpv6Service
	{
		Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null);
		Task<bool> EnableIpv6Async(Device device, CancellationToken ct);
		Task<bool> DisableIpv6Async(Device device, CancellationToken ct);
	}
}
