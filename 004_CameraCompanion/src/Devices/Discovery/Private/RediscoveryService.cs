/*
 * Waits for a device to become reachable and refreshes its cached address when it has moved.
 * WaitForDeviceAsync first checks connectivity once. On no contact, it races plain polling against
 * rediscovery, which finds the device by serial number, writes the new IPv4 address and HTTP port
 * into the connection cache, and then rechecks. The first task to finish decides the result, and
 * the shared linked token then cancels the other. Once the device answers, the method waits on the
 * system-ready service before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Common.Delay;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using static System.FormattableString;

namespace CameraCompanion.Devices.Discovery.Private
{
	internal class RediscoveryService : IRediscoveryService
	{
		/// <summary>
		/// Pause before each polling check and between rediscovery retries.
		/// </summary>
		private readonly TimeSpan timeBetweenHttpConnectionAttempts = TimeSpan.FromSeconds(4);

		/// <summary>
		/// These timeouts serve both as the polling limit and as the discovery timeout during
		/// rediscovery, chosen by product type.
		/// </summary>
		private readonly TimeSpan cameraConnectivityTimeout = TimeSpan.FromMinutes(7);
		private readonly TimeSpan nvrConnectivityTimeout = TimeSpan.FromMinutes(5);
		/// <summary>
		/// Used when a caller passes the default TimeSpan as the discovery timeout.
		/// </summary>
		private readonly TimeSpan defaultDiscoveryTimeout = TimeSpan.FromSeconds(20);

		private readonly IConnectivityService deviceConnectivityService;
		private readonly IDelayService delayService;
		private readonly System.ITimeSource timeSource;

		private readonly Metadata.SystemReady.ISystemReadyService systemReadyService;

		private readonly IDiscoveryService discoveryService;
		private readonly IDeviceConnectionInfoCache deviceConnectionInfoCache;

		public RediscoveryService(IDiscoveryService discoveryService, IDeviceConnectionInfoCache deviceConnectionInfoCache,
			IConnectivityService deviceConnectivityService, IDelayService delayService, System.ITimeSource timeSource,
			Metadata.SystemReady.ISystemReadyService systemReadyService)
		{
			this.discoveryService = discoveryService;
			this.deviceConnectionInfoCache = deviceConnectionInfoCache;
			this.deviceConnectivityService = deviceConnectivityService;
			this.delayService = delayService;
			this.timeSource = timeSource;
			this.systemReadyService = systemReadyService;
		}

		/// <summary>
		/// After a NoContact first check, the method waits for services only if rediscovery or
		/// polling reports a reachable state. Conversion never yields Unknown, so in practice only
		/// NoContact skips the wait.
		/// </summary>
		public async Task<ConnectionStatus> WaitForDeviceAsync(ProductType productType, Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device);

			Log.Info($"Checking initial connectivity for {device}.");
			ConnectivityResult connectivity = await deviceConnectivityService.CheckConnectivityAsync(productType, device, ct);
			Log.Info($"Initial connectivity check for {device} returned {connectivity}.");

			if (connectivity == ConnectivityResult.NoContact)
			{
				ConnectionStatus result = await WaitForDeviceAvailabilityWithRediscoveryAsync(productType, device, ct);

				if (result != ConnectionStatus.NoContact &&
					result != ConnectionStatus.Unknown)
				{
					await WaitForServicesToStartAsync(productType, device, ct);
				}

				return result;
			}

			// Reached for Ok, InvalidCredentials or UntrustedCertificate on the first check, so no
			// rediscovery is attempted.
			await WaitForServicesToStartAsync(productType, device, ct);
			return ConvertConnectivityResultToConnectionStatus(connectivity);
		}

		/// <summary>
		/// The device and, if the cached info names one, its tunnel are searched for concurrently.
		/// The result is true only if every search finds its target. A found device still has its
		/// cache entry updated even when the other search fails.
		/// </summary>
		public async Task<bool> TryRediscoverDeviceAsync(Device device, CancellationToken ct, TimeSpan discoveryTimeout = default)
		{
			Parameter.RequiresNotNull(device);

			var connectionInfo = await deviceConnectionInfoCache.GetAsync(device);

			var tasks = new List<Task<bool>>
			{
				TryDiscoverAsync(device.SerialNumber, ct, discoveryTimeout)
			};

			if (connectionInfo.Tunnel != null)
			{
				tasks.Add(TryDiscoverAsync(connectionInfo.Tunnel.SerialNumber, ct, discoveryTimeout));
			}

			bool[] discoveryResults = await Task.WhenAll(tasks);

			return discoveryResults.All(b => b);
		}

		private async Task WaitForServicesToStartAsync(ProductType productType, Device device, CancellationToken ct)
		{
			Log.Info($"Device {device} is now connectable. Waiting for services to start.");
			await DelayForServicesToStartAsync(device, productType, ct);
			Log.Info($"Device {device} is now connectable. Finished waiting for services.");
		}

		private async Task<bool> TryDiscoverAsync(string serialNumber, CancellationToken ct, TimeSpan discoveryTimeout)
		{
			// For example, a default timeout becomes 20 seconds, while an explicit 5 minutes is
			// used as given.
			TimeSpan actualTimeout = discoveryTimeout.Equals(default) ? defaultDiscoveryTimeout : discoveryTimeout;
			var discoveredDevice = await discoveryService.TryFindDeviceAsync(serialNumber, ct, actualTimeout);
			if (discoveredDevice == null)
			{
				return false;
			}

			var deviceConnectionInfo = await deviceConnectionInfoCache.GetAsync(serialNumber);

			// Only the IPv4 address and the HTTP port are taken from discovery; the other cached
			// settings are kept.
			DeviceConnectionInfo newDeviceConnectionInfo = deviceConnectionInfo.With(ipv4Address: discoveredDevice.Ipv4Address,
				securityModeInfo: deviceConnectionInfo.SecurityModeInfo.With(httpPort: discoveredDevice.Port));

			// The addresses are compared only to log a move. The cache is written even when the
			// address is unchanged.
			string previousAddress = deviceConnectionInfo.Address;
			string newAddress = newDeviceConnectionInfo.Address;

			if (previousAddress != newAddress)
			{
				Log.Info(serialNumber + " was found on a new address. " + previousAddress + " -> " + newAddress + ".");
			}

			deviceConnectionInfoCache.AddOrUpdate(newDeviceConnectionInfo);

			return true;
		}

		/// <summary>
		/// Both tasks share one linked token, so finishing either one, or the caller cancelling,
		/// stops the other. The using block disposes that source only after both tasks have ended.
		/// </summary>
		private async Task<ConnectionStatus> WaitForDeviceAvailabilityWithRediscoveryAsync(ProductType productType,
			Device device, CancellationToken ct)
		{
			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
			{
				var connectivityCheckTasks = new List<Task<ConnectivityResult>>();

				Log.Info($"Rediscovery started for {device}.");
				// Runs on the linked token, so the Cancel call below also stops rediscovery once
				// polling finishes first. On a NoContact check it retries recursively after a delay;
				// it ends when a discovery attempt times out or the linked token is cancelled.
				Task<ConnectivityResult> rediscoverTask = RediscoverAndCheckConnectivityAsync(productType, device, cts.Token);
				connectivityCheckTasks.Add(rediscoverTask);

				Log.Info($"Polling started for {device}.");
				Task<ConnectivityResult> pollTask = WaitForDeviceConnectivityAsync(productType, device, cts.Token);
				connectivityCheckTasks.Add(pollTask);

				// The first task to finish supplies the result; the other is then cancelled and
				// awaited only for cleanup.
				Task<ConnectivityResult> firstJobFinishedTask = await Task.WhenAny(connectivityCheckTasks);

				// If rediscovery succeeds before polling, cancel polling task
				cts.Cancel();

				try
				{
					await Task.WhenAll(connectivityCheckTasks); // In case of cancellation with exception, the exception hasn't propagated yet.
				}
				catch (OperationCanceledException)
				{
					// Either polling or rediscovery was cancelled - both are fine
				}
				catch (UserSetupRequiredException)
				{
				}
				catch (NvrUserSetupRequiredException)
				{
				}

				// This task completed before Cancel was called, so its own outcome is used. If it
				// faulted, awaiting it here rethrows the exception even though the WhenAll above
				// swallowed it.
				ConnectivityResult connectivityResult = await firstJobFinishedTask;
				return ConvertConnectivityResultToConnectionStatus(connectivityResult);
			}
		}

		private Task DelayForServicesToStartAsync(Device device, ProductType productType, CancellationToken ct)
		{
			return systemReadyService.WaitAsync(device, productType, ct);
		}

		/// <summary>
		/// Each round rediscovers with the product-type timeout (5 minutes for PritaRo, otherwise
		/// 7) and returns NoContact if the device is not found. If the device is found but still
		/// gives NoContact, it waits 4 seconds and starts a new round.
		/// </summary>
		private async Task<ConnectivityResult> RediscoverAndCheckConnectivityAsync(ProductType productType, Device device, CancellationToken ct,
			string previousAddress = null)
		{
			ConnectivityResult result;

			previousAddress = previousAddress ?? (await deviceConnectionInfoCache.GetAsync(device)).Address;

			if (!await TryRediscoverDeviceAsync(device, ct, GetConnectivityTimeoutFor(productType)))
			{
				Log.Info($"Discovery failed for {device}.");
				return ConnectivityResult.NoContact;
			}

			Log.Info($"Checking connectivity after rediscovery for {device}.");
			result = await deviceConnectivityService.CheckConnectivityAsync(productType, device, ct);
			Log.Info($"Connectivity check returned {result} for {device}.");

			if (result == ConnectivityResult.NoContact)
			{
				await delayService.WaitAsync(timeBetweenHttpConnectionAttempts, ct);
				return await RediscoverAndCheckConnectivityAsync(productType, device, ct, previousAddress); // Retry
			}

			return result;
		}

		/// <summary>
		/// Waits 4 seconds before every check, so the first check comes 4 seconds after starting.
		/// The loop ends on the first result other than NoContact. For a camera, the 7 minute limit
		/// allows at most about 105 rounds if each check returns at once.
		/// </summary>
		private async Task<ConnectivityResult> WaitForDeviceConnectivityAsync(ProductType productType, Device device, CancellationToken ct)
		{
			var connectivityTimeout = GetConnectivityTimeoutFor(productType);

			// Either the product-type timeout or the caller's token ends polling, and both cases
			// are turned into NoContact below.
			using (CancellationTokenSource timeoutCts = timeSource.CreateCtsCanceledAfter(connectivityTimeout))
			using (CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, ct))
			{
				try
				{
					ConnectivityResult connectivity;

					do
					{
						await delayService.WaitAsync(timeBetweenHttpConnectionAttempts, linkedCts.Token);
						connectivity = await deviceConnectivityService.CheckConnectivityAsync(productType, device, linkedCts.Token);
					} while (connectivity == ConnectivityResult.NoContact);

					return connectivity;
				}
				catch (OperationCanceledException)
				{
					return ConnectivityResult.NoContact;
				}
			}
		}

		/// <summary>
		/// Maps the four known results one to one; any other value fails through Asserter instead
		/// of being guessed.
		/// </summary>
		private static ConnectionStatus ConvertConnectivityResultToConnectionStatus(ConnectivityResult connectivityResult)
		{
			switch (connectivityResult)
			{
				case ConnectivityResult.Ok:
					return ConnectionStatus.Ok;
				case ConnectivityResult.InvalidCredentials:
					return ConnectionStatus.InvalidCredentials;
				case ConnectivityResult.UntrustedCertificate:
					return ConnectionStatus.UntrustedCertificate;
				case ConnectivityResult.NoContact:
					return ConnectionStatus.NoContact;
				default:
					throw Asserter.FailException(Invariant($"Invalid connectivity result: {connectivityResult}"));
			}
		}

		/// <summary>
		/// Only PritaRo gets the shorter 5 minute timeout; every other product type uses the 7
		/// minute camera timeout.
		/// </summary>
		private TimeSpan GetConnectivityTimeoutFor(ProductType type)
		{
			switch (type)
			{
				case ProductType.PritaRo:
					return nvrConnectivityTimeout;
				default:
					return cameraConnectivityTimeout;
			}
		}
	}
}
