/*
 * Finds devices on the local network by running SSDP and Bonjour searches side by side and handing
 * each newly seen device to a caller-supplied callback. SearchAsync starts one search per
 * requested protocol, and both share a concurrent dictionary keyed by device identifier, so a
 * device heard over both protocols is reported once. Each protocol callback drops devices whose
 * serial number is filtered out, whose type was not requested, or cameras outside the allowed
 * address range. The TryFindDeviceAsync overloads run GetDevicesAsync under a timeout token and
 * cancel it once a matching device arrives, returning that device or null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Discovery.Private.Bonjour;
using CameraCompanion.Devices.Discovery.Private.SimpleServiceDiscovery;
using Log = Axis.Core.Logging.Log;

namespace CameraCompanion.Devices.Discovery.Private
{
	internal class DiscoveryService : IDiscoveryService
	{
		private readonly ISsdpService ssdpService;
		private readonly IBonjourService bonjourService;
		private readonly IAddressRangeFilter addressRangeFilter;
		private readonly ISerialNumberFilter serialNumberFilter;

		public DiscoveryService(IAddressRangeFilter addressRangeFilter, ISsdpService ssdpService, IBonjourService bonjourService,
			ISerialNumberFilter serialNumberFilter)
		{
			this.addressRangeFilter = addressRangeFilter;
			this.ssdpService = ssdpService;
			this.bonjourService = bonjourService;
			this.serialNumberFilter = serialNumberFilter;
		}

		/// <summary>
		/// The serial number is matched case-insensitively against Identifier. The result stays
		/// null when the timeout or the caller's token ends the search first.
		/// </summary>
		public async Task<DiscoveredDevice> TryFindDeviceAsync(string serialNumber, CancellationToken ct, TimeSpan? timeout = null)
		{
			DiscoveredDevice foundDevice = null;

			// Linked to the caller's token, so either the caller or the timeout can stop the
			// search. Passing a null timeout gives 120 seconds.
			CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
			cts.CancelAfter(timeout ?? TimeSpan.FromSeconds(120));

			await GetDevicesAsync(discoveredDevice =>
			{
				if (discoveredDevice.Identifier.EqualsIgnoreCase(serialNumber))
				{
					Log.Info($"New connection found for device {discoveredDevice}.");
					foundDevice = discoveredDevice;
					// Cancelling the search token signals the running searches to stop, so the
					// method can return before the rest of the timeout has passed.
					cts.Cancel();
				}

				return;
			}, cts.Token);

			return foundDevice;
		}

		/// <summary>
		/// This overload has no caller token, so only a match or the timeout ends it. The address
		/// matches if it equals either the IPv4 or the IPv6 address, ignoring case.
		/// </summary>
		public async Task<DiscoveredDevice> TryFindDeviceAsync(string address, TimeSpan? timeout = null)
		{
			DiscoveredDevice foundDevice = null;

			CancellationTokenSource cts = new CancellationTokenSource();
			cts.CancelAfter(timeout ?? TimeSpan.FromSeconds(120));

			await GetDevicesAsync(discoveredDevice =>
			{
				if (discoveredDevice.Ipv4Address.EqualsIgnoreCase(address) ||
					discoveredDevice.Ipv6Address.EqualsIgnoreCase(address))
				{
					Log.Info($"Device found using address and port, {discoveredDevice}.");
					foundDevice = discoveredDevice;
					cts.Cancel();
				}

				return;
			}, cts.Token);

			return foundDevice;
		}

		/// <summary>
		/// Devices pass through ReportFilteredDeviceAsync before the callback. That step checks the
		/// IPv4 address against the range filter a second time.
		/// </summary>
		public async Task GetCameraDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct)
		{
			await SearchAsync(new[] {DeviceType.Camera}, device =>
			{
				ReportFilteredDeviceAsync(device, deviceFoundAction, ct).FailOnFaulted();
			}, DiscoveryTypes.Bonjour | DiscoveryTypes.Ssdp, ct, addAdditionalDiscoveredData: false);
		}

		/// <summary>
		/// Also includes PritaRo devices. Through ReportFilteredDeviceAsync, the address-range
		/// check applies to every reported type here, not only to cameras.
		/// </summary>
		public async Task GetDevicesAsync(Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct)
		{
			await SearchAsync(new[] {DeviceType.Camera, DeviceType.PritaRo}, device =>
			{
				ReportFilteredDeviceAsync(device, deviceFoundAction, ct).FailOnFaulted();
			}, DiscoveryTypes.Bonjour | DiscoveryTypes.Ssdp, ct, addAdditionalDiscoveredData: false);
		}

		/// <summary>
		/// The progress callback is passed straight through, skipping ReportFilteredDeviceAsync.
		/// With addAdditionalDiscoveredData set to true, SSDP may report a device a second time
		/// once a later response carries AdditionalInformation.
		/// </summary>
		public Task GetNasDevicesAsync(Action<DiscoveredDevice> progress, CancellationToken ct)
		{
			return SearchAsync(new[] {DeviceType.Nas, DeviceType.PritaRo}, progress, DiscoveryTypes.Bonjour | DiscoveryTypes.Ssdp, ct, true);
		}

		/// <summary>
		/// The caller chooses the protocols, so passing only one flag searches with that protocol
		/// alone.
		/// </summary>
		public Task GetNvrDevicesAsync(Action<DiscoveredDevice> progress, DiscoveryTypes discoveryTypes, CancellationToken ct)
		{
			return SearchAsync(new[] {DeviceType.PritaRo}, progress, discoveryTypes, ct, true);
		}

		/// <summary>
		/// The base version invokes the callback only for devices whose IPv4 address passes the
		/// range filter, and it completes synchronously.
		/// </summary>
		protected virtual Task ReportFilteredDeviceAsync(DiscoveredDevice discoveredDevice, Action<DiscoveredDevice> deviceFoundAction, CancellationToken ct)
		{
			if (addressRangeFilter.IsAllowed(discoveredDevice.Ipv4Address))
			{
				deviceFoundAction(discoveredDevice);
			}

			return Task.CompletedTask;
		}

		private Task SearchAsync(IReadOnlyCollection<DeviceType> deviceTypesToSearchFor,
			Action<DiscoveredDevice> progress, DiscoveryTypes discoveryTypes, CancellationToken ct,
			bool addAdditionalDiscoveredData)
		{
			return Log.Context(async () =>
			{
				Log.Info($"Starting {discoveryTypes} discovery for type(s) " + string.Join(", ", deviceTypesToSearchFor));

				// Created fresh for each search, so duplicates are suppressed only within one call
				// and both protocol searches share it.
				var discoveredDevices = new ConcurrentDictionary<string, DiscoveredDevice>();

				var tasks = new List<Task>();
				if (discoveryTypes.HasFlag(DiscoveryTypes.Ssdp))
				{
					tasks.Add(StartSsdpDiscoveryAsync(deviceTypesToSearchFor, addAdditionalDiscoveredData, progress, ct, discoveredDevices));
				}

				if (discoveryTypes.HasFlag(DiscoveryTypes.Bonjour))
				{
					tasks.Add(StartBonjourDiscoveryAsync(deviceTypesToSearchFor, progress, ct, discoveredDevices));
				}

				// When neither protocol flag is set, the task list is empty and WhenAll completes
				// at once. Only cancellation is swallowed here; any other exception propagates to
				// the caller.
				try
				{
					await Task.WhenAll(tasks);
				}
				catch (OperationCanceledException)
				{
					Log.Info("Search stopped");
				}
			});
		}

		private Task StartBonjourDiscoveryAsync(IReadOnlyCollection<DeviceType> deviceTypesToSearchFor, Action<DiscoveredDevice> progress,
			CancellationToken ct, ConcurrentDictionary<string, DiscoveredDevice> discoveredDevices)
		{
			// Checks run in a fixed order: filtered serial numbers are dropped silently, then
			// unwanted types and out-of-range cameras are logged and dropped. Only the first
			// sighting of an identifier reaches progress.
			return bonjourService.SearchAsync(device =>
			{
				if (serialNumberFilter.IsFiltered(device.Identifier))
				{
					return;
				}

				if (!deviceTypesToSearchFor.Contains(device.DeviceType) || !IsCameraAllowed(device))
				{
					Log.Trace($"Ignored Bonjour device {device.Ipv4Address} of type {device.DeviceType}");
					return;
				}

				if (discoveredDevices.TryAdd(device.Identifier, device))
				{
					Log.Trace($"Found new device with Bonjour: {device}");
					progress(device);
				}
			}, deviceTypesToSearchFor, ct);
		}

		private Task StartSsdpDiscoveryAsync(IReadOnlyCollection<DeviceType> deviceTypesToSearchFor, bool addAdditionalDiscoveredData,
			Action<DiscoveredDevice> progress, CancellationToken ct, ConcurrentDictionary<string, DiscoveredDevice> discoveredDevices)
		{
			return ssdpService.SearchAsync(device =>
			{
				if (serialNumberFilter.IsFiltered(device.Identifier))
				{
					return;
				}

				if (!deviceTypesToSearchFor.Contains(device.DeviceType) || !IsCameraAllowed(device))
				{
					Log.Trace($"Ignored SSDP device {device.Ipv4Address} of type {device.DeviceType}");
					return;
				}

				if (discoveredDevices.TryAdd(device.Identifier, device))
				{
					Log.Debug($"Found new device with SSDP: {device}");
					progress(device);
				}
				else
				{
					// The stored entry is replaced only when it lacks AdditionalInformation and
					// the new response has it. Once replaced, the entry holds that information, so
					// each identifier gets at most one extra report.
					if (addAdditionalDiscoveredData &&
						discoveredDevices[device.Identifier].AdditionalInformation == null &&
						device.AdditionalInformation != null)
					{
						Log.Debug($"Found device updated with additional info: {device}");

						discoveredDevices[device.Identifier] = device;
						progress(device);
					}
				}
			}, deviceTypesToSearchFor, ct);
		}

		/// <summary>
		/// Non-camera types always pass this check. For example, a NAS outside the allowed range is
		/// still accepted, while a camera must have an allowed IPv4 address.
		/// </summary>
		private bool IsCameraAllowed(DiscoveredDevice device)
		{
			return device.DeviceType != DeviceType.Camera ||
				   addressRangeFilter.IsAllowed(device.Ipv4Address);
		}
	}
}
