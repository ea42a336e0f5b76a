/*
 * Tries to find a login connection for a login device from a stream of discovered devices, with
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn.Private
{
	internal interface IDiscoveryLoginFinder
	{
		Task<LoginConnectionInfo> TryFindLoginConnectionAsync(LoginDevice loginDevice, IObservable<DiscoveredDevice> discoveredDeviceChanged, CancellationToken ct);
	}
}
