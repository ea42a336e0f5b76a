/*
 * Fetches an NVR's IPv4 configuration. The timeout is optional and defaults to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Nvr.Ipv4;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.NvrClientWrappers
{
	public interface INvrIpv4Service
	{
		Task<Ipv4Configuration> GetIpv4ConfigurationAsync(Device device, CancellationToken ct, TimeSpan? timeout = null);
	}
}
