/*
 * Waits for a login device to show up in a stream of discovery notifications and turns the match
 * into a LoginConnectionInfo. TryFindLoginConnectionAsync bridges the observable into a task
 * through one TaskCompletionSource. A cancellation registration and a subscription both complete
 * that same source, and whichever fires first decides the result. The subscription is picked by
 * whether the login device has a tunnel, and both it and the registration are disposed once the
 * task finishes.
 */
using CameraCompanion.Devices.DeviceConnection;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.LogIn.Private
{
	internal class DiscoveryLoginFinder : IDiscoveryLoginFinder
	{
		private readonly IConnectionInfoConverter connectionInfoConverter;

		public DiscoveryLoginFinder(IConnectionInfoConverter connectionInfoConverter)
		{
			this.connectionInfoConverter = connectionInfoConverter;
		}

		/// <summary>
		/// Returns the connection info of the first match, or null when ct is cancelled first. If
		/// the token is already cancelled, Register runs the callback at once and the result is
		/// null. Only a match or cancellation completes the task, so a stream that ends without a
		/// match leaves the await pending until ct fires.
		/// </summary>
		public async Task<LoginConnectionInfo> TryFindLoginConnectionAsync(LoginDevice loginDevice, IObservable<Devices.Discovery.DiscoveredDevice> discoveredDeviceChanged, CancellationToken ct)
		{
			Parameter.RequiresNotNull(loginDevice);
			Parameter.RequiresNotNull(discoveredDeviceChanged);

			var taskCompletionSource = new TaskCompletionSource<LoginConnectionInfo>();

			// will call taskCompletion source with null if cancelled
			using(ct.Register(() => taskCompletionSource.TrySetResult(null)))
			using (GetDiscoveredDeviceSubscription(loginDevice, discoveredDeviceChanged, taskCompletionSource))
			{
				return await taskCompletionSource.Task;
			}
		}

		private IDisposable GetDiscoveredDeviceSubscription(LoginDevice loginDevice, IObservable<Devices.Discovery.DiscoveredDevice> discoveredDeviceChanged, TaskCompletionSource<LoginConnectionInfo> taskCompletionSource)
		{
			if (loginDevice.Tunnel != null)
			{
				return TryFindTunnelDevice(loginDevice, discoveredDeviceChanged, taskCompletionSource);
			}
			else
			{
				return TryFindDevice(loginDevice, discoveredDeviceChanged, taskCompletionSource);
			}
		}

		private IDisposable TryFindTunnelDevice(LoginDevice loginDevice, IObservable<Devices.Discovery.DiscoveredDevice> discoveredDeviceChanged, TaskCompletionSource<LoginConnectionInfo> taskCompletionSource)
		{
			return discoveredDeviceChanged.Subscribe(d =>
			{
				Devices.Discovery.DiscoveredDevice loginDiscoveredDevice = null;
				Devices.Discovery.DiscoveredDevice tunnelDiscoveredDevice = null;

				if (d.Identifier == loginDevice.SerialNumber)
				{
					loginDiscoveredDevice = d;
				}

				if (d.Identifier == loginDevice.Tunnel.SerialNumber)
				{
					tunnelDiscoveredDevice = d;
				}

				if (loginDiscoveredDevice != null && tunnelDiscoveredDevice != null)
				{
					// The tunnel device gets a plain connection, while the login device is
					// converted together with loginDevice.Tunnel.
					var deviceConnection = connectionInfoConverter.ToDeviceConnection(tunnelDiscoveredDevice);
					var loginConnection = new LoginConnectionInfo(
						connectionInfoConverter.ToDeviceConnection(loginDiscoveredDevice, loginDevice.Tunnel),
						deviceConnection
					);

					Log.Debug($"Found {loginDevice} through discovery.");
					// TrySetResult ignores every match after the first and any match that arrives
					// after cancellation, so repeated notifications do no harm.
					taskCompletionSource.TrySetResult(loginConnection);
				}
			});
		}

		private IDisposable TryFindDevice(LoginDevice loginDevice, IObservable<Devices.Discovery.DiscoveredDevice> discoveredDeviceChanged, TaskCompletionSource<LoginConnectionInfo> taskCompletionSource)
		{
			return discoveredDeviceChanged
				.Where(d => d.Identifier == loginDevice.SerialNumber)
				.Subscribe(device =>
				{
					// Without a tunnel, the second connection of the LoginConnectionInfo is null.
					var connectionInfo = new LoginConnectionInfo(
						connectionInfoConverter.ToDeviceConnection(device),
						null
					);

					Log.Debug($"Found {loginDevice} through discovery.");
					taskCompletionSource.TrySetResult(connectionInfo);
				});
		}
	}
}
