/*
 * Declares a cancellable read of an NVR Device's Ipv4Configuration, with an optional timeout that
 * defaults to null when omitted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Ipv4;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrIpv4ClientWrapper
	{
		Task<Ipv4Configuration> GetIpv4ConfigurationAsync(Device device, CancellationToken ct, TimeSpan? timeout = null);
	}
}
