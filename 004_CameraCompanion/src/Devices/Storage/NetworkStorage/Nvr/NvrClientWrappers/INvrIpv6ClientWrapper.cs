/*
 * Declares IPv6 operations on an NVR Device: reading its Ipv6Info with an optional per-call
 * timeout, and enabling or disabling IPv6, each answering with a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Ipv6;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrIpv6ClientWrapper
	{
		Task<Ipv6Info> GetIpv6InfoAsync(Device device, CancellationToken ct, TimeSpan? callTimeout = null);
		Task<bool> EnableIpv6Async(Device device, CancellationToken ct);
		Task<bool> DisableIpv6Async(Device device, CancellationToken ct);
	}
}
