/*
 * Wraps a disk client so callers pass a Device: each call converts it to a VapixDevice first,
 * checks its arguments, and some calls add logging. Disk listing first checks whether the device
 * can have storage and returns an empty sequence when it cannot. A NoContactException leads to a
 * connectivity probe, and a healthy connection turns the failure into a DeviceDiskException.
 * GetConfigurableDisksAsync filters the listed disks: network shares are kept, SD cards are kept
 * only when their capabilities include Ext4, and other disk kinds are dropped. Automatic cleanup
 * is set through the parameter client rather than the disk client, by writing Storage parameters
 * for a disk group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Vapix;
using Axis.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Wrappers.Vapix.Disks.Private
{
	internal class DiskClientWrapper : IDiskClientWrapper
	{
		private readonly IDiskClient diskClient;
		private readonly IParamClientWrapper paramClientWrapper;
		private readonly IToVapixDeviceConverter toVapixDeviceConverter;
		private readonly IConnectivityService connectivityService;
		/// <summary>
		/// Supplies the per-device HasLocalStorageSupport and HasNetworkStorageSupport flags that
		/// gate disk listing.
		/// </summary>
		private readonly IDeviceAttributesStore staticDeviceInfoCache;
		private readonly IApiService apiService;
		private readonly IProductTypeService productTypeService;


		public DiskClientWrapper(
			IDiskClient diskClient,
			IParamClientWrapper paramClientWrapper,
			IToVapixDeviceConverter toVapixDeviceConverter,
			IConnectivityService connectivityService,
			IDeviceAttributesStore staticDeviceInfoCache,
			IApiService apiService,
			IProductTypeService productTypeService)
		{
			this.diskClient = diskClient;
			this.paramClientWrapper = paramClientWrapper;
			this.toVapixDeviceConverter = toVapixDeviceConverter;
			this.connectivityService = connectivityService;
			this.staticDeviceInfoCache = staticDeviceInfoCache;
			this.apiService = apiService;
			this.productTypeService = productTypeService;
		}


		/// <summary>
		/// Lists the disks and then filters them. A device without storage support yields an empty
		/// list and no capability requests.
		/// </summary>
		public async Task<IList<Disk>> GetConfigurableDisksAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			var disks = await ListDisksAsync(device, ct);
			return await RetrieveValidDisksAsync(device, disks, ct);
		}


		/// <summary>
		/// Resolves the product type from the device serial number to read the attributes. The
		/// connectivity probe after a lost contact, however, always passes ProductType.Camera.
		/// </summary>
		public async Task<IEnumerable<Disk>> ListDisksAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			ProductType productType = await productTypeService.GetAsync(device.SerialNumber);
			DeviceAttributes staticInfo = await staticDeviceInfoCache.GetDeviceAttributesAsync(device, productType).ConfigureAwait(false);
			// Storage is assumed absent only when both flags are false, and then the disk client
			// is never called.
			if (!staticInfo.HasLocalStorageSupport && !staticInfo.HasNetworkStorageSupport)
			{
				return Enumerable.Empty<Disk>();
			}

			try
			{
				VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
				return await diskClient.ListDisksAsync(vapixDevice, ct);
			}
			catch (NoContactException)
			{
				Log.Warn($"No contact when retrieving disks for {device}. Checking connectivity.");
				try
				{
					// Only an Ok result becomes a DeviceDiskException. Any other result falls
					// through to the rethrow below.
					if (await connectivityService.CheckConnectivityAsync(ProductType.Camera, device, ct) == ConnectivityResult.Ok)
					{
						throw new DeviceDiskException($"Disks could not be retrieved for {device}. Connection to device is OK.");
					}
				}
				catch (UserSetupRequiredException)
				{
					// This means the device has a root password, the exception is catching 
					// it so that the exception below will be thrown
					Log.Warn($"Device {device} requires a root password.");
				}
				catch (NvrUserSetupRequiredException)
				{
					// This means the device has a root password, the exception is catching 
					// it so that the exception below will be thrown
					Log.Warn($"Device {device} requires a root password.");
				}

				// Rethrows the original NoContactException with its stack trace. This happens when
				// connectivity is not Ok or a user-setup exception was caught above.
				throw;
			}
		}


		/// <summary>
		/// Does the same as the overload above, but the caller supplies the product type, and the
		/// connectivity probe uses that product type.
		/// </summary>
		public async Task<IEnumerable<Disk>> ListDisksAsync(Device device, ProductType productType, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			try
			{
				// For PritaRo the attributes cache is skipped, and the availability of the
				// "disk-management" API decides whether disks are listed.
				if (productType == ProductType.PritaRo)
				{
					if (!await apiService.IsApiAvailableAsync(device, "disk-management", ct).ConfigureAwait(false))
					{
						// API "disk-management" not available for this NVR
						return Enumerable.Empty<Disk>();
					}
				}
				else
				{
					DeviceAttributes staticInfo = await staticDeviceInfoCache.GetDeviceAttributesAsync(device, productType).ConfigureAwait(false);
					if (!staticInfo.HasLocalStorageSupport && !staticInfo.HasNetworkStorageSupport)
					{
						return Enumerable.Empty<Disk>();
					}
				}

				var vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
				return await diskClient.ListDisksAsync(vapixDevice, ct);
			}
			catch (NoContactException)
			{
				Log.Warn($"No contact when retrieving disks for {device}. Checking connectivity.");
				try
				{
					// Unlike the other overload, this probe uses the caller's product type.
					if (await connectivityService.CheckConnectivityAsync(productType, device, ct) == ConnectivityResult.Ok)
					{
						throw new DeviceDiskException($"Disks could not be retrieved for {device}. Connection to device is OK.");
					}
				}
				catch (UserSetupRequiredException)
				{
					// This means the device has a root password, the exception is catching 
					// it so that the exception below will be thrown
					Log.Warn($"Device {device} requires a root password.");
				}
				catch (NvrUserSetupRequiredException)
				{
					// This means the device has a root password, the exception is catching 
					// it so that the exception below will be thrown
					Log.Warn($"Device {device} requires a root password.");
				}

				throw;
			}
		}


		public async Task MountDiskAsync(Device device, string diskId, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
			Log.Info($"Mount disk {diskId} on device: {device}");

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.MountDiskAsync(vapixDevice, diskId, ct);
		}


		public async Task UnmountDiskAsync(Device device, string diskId, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
			Log.Info($"Unmounting disk {diskId} on device: {device}");

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.UnmountDiskAsync(vapixDevice, diskId, ct);
		}


		public async Task FormatDiskAsync(Device device, string diskId, DiskFileSystem fileSystem, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
			// Unknown is rejected, so the disk client always gets a concrete file system to format
			// to.
			Parameter.Requires(fileSystem != DiskFileSystem.Unknown, "The file system format has to be defined");

			Log.Info($"Format disk {diskId} on device {device} to {fileSystem}");

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.FormatDiskAsync(vapixDevice, diskId, fileSystem, ct);
		}


		public async Task<DiskCapabilities> GetCapabilitiesAsync(Device device, string diskId, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await diskClient.GetCapabilitiesAsync(vapixDevice, diskId, ct);
		}


		public async Task SetRequiredFileSystemAsync(Device device, string diskId, RequiredFileSystem requiredFileSystem, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.SetRequiredFileSystemAsync(vapixDevice, diskId, requiredFileSystem, ct);
		}


		public async Task EnableEncryptionAsync(Device device, string diskId, string diskPassword, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.EnableEncryptionAsync(vapixDevice, diskId, diskPassword, ct);
		}


		public async Task DisableEncryptionAsync(Device device, string diskId, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.DisableEncryptionAsync(vapixDevice, diskId, ct);
		}


		public Task SetAutomaticDiskCleanupAsync(Device device, string diskGroup, int? cleanupMaxAge, CancellationToken ct)
		{
			// A null max age defaults to 30.
			cleanupMaxAge = cleanupMaxAge ?? 30;
			// Accepts 1 to 7000 inclusive, so 0 or a negative value fails and 7000 passes.
			Parameter.Requires(cleanupMaxAge > 0 && cleanupMaxAge <= 7000, "cleanupMaxAge must be in interval 1 - {0} but was {1}", 7000, cleanupMaxAge);

			// For diskGroup "S0" and max age 45, this writes Storage.S0.CleanupPolicyActive=fifo
			// and Storage.S0.CleanupMaxAge=45. The invariant culture keeps the number free of
			// locale formatting.
			var parameters = new System.Collections.Specialized.NameValueCollection
			{
				{ ComposeParameters("Storage", diskGroup, "CleanupPolicyActive"), "fifo" },
				{ ComposeParameters("Storage", diskGroup, "CleanupMaxAge"), cleanupMaxAge.Value.ToString(CultureInfo.InvariantCulture) }
			};
			return paramClientWrapper.SetParametersAsync(device, parameters, ct);
		}


		public async Task ChangeEncryptionPassphraseAsync(Device device, string diskId, string oldPassphrase, string newPassphrase, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			Log.Info($"Change encryption passphrase disk {diskId} on device: {device}");

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			await diskClient.ChangeEncryptionPassphraseAsync(vapixDevice, diskId, oldPassphrase, newPassphrase, ct);
		}


		public async Task<IEnumerable<DiskHealth>> GetDiskHealthAsync(Device device, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await diskClient.GetDiskHealthAsync(vapixDevice, ct);
		}


		/// <summary>
		/// Returns null to mark a disk for removal, and RetrieveValidDisksAsync drops those nulls.
		/// An empty capability list also yields null, because no Ext4 entry exists.
		/// </summary>
		private static Disk HandleFilterDisksWithoutExt4Support(IEnumerable<FileSystemCapabilities> fileSystems, Disk disk)
		{
			if (!fileSystems.Any(s => s.FileSystem == DiskFileSystem.Ext4))
			{
				// Its a dsSD card
				// Remove the card if it does not support Ext4.
				return null;
			}

			return disk;
		}


		/// <summary>
		/// Joins three names with dots, for example "Storage", "S0", "CleanupMaxAge" gives
		/// "Storage.S0.CleanupMaxAge". A null group appends nothing and gives
		/// "Storage..CleanupMaxAge".
		/// </summary>
		private static string ComposeParameters(string parentGroup, string group, string parameter)
		{
			var builder = new StringBuilder();
			builder.Append(parentGroup);
			builder.Append('.');

			builder.Append(group);
			builder.Append('.');

			builder.Append(parameter);
			return builder.ToString();
		}


		/// <summary>
		/// Matches the public GetCapabilitiesAsync except that it logs. It serves the SD-card
		/// filter.
		/// </summary>
		private async Task<DiskCapabilities> GetDiskCapabilitiesAsync(Device device, string diskId, CancellationToken ct)
		{
			Parameter.RequiresNotNull(device, nameof(device));
			Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

			Log.Info($"Get capabilities for disk {diskId} on device: {device}");

			VapixDevice vapixDevice = await toVapixDeviceConverter.ToVapixDeviceAsync(device);
			return await diskClient.GetCapabilitiesAsync(vapixDevice, diskId, ct);
		}


		/// <summary>
		/// Builds one task per kept disk so that all SD-card capability requests run at the same
		/// time, then waits for all of them together.
		/// </summary>
		private async Task<IList<Disk>> RetrieveValidDisksAsync(Device device, IEnumerable<Disk> disks, CancellationToken ct)
		{
			IList<Task<Disk>> validDiskTasks = new List<Task<Disk>>();
			foreach (Disk disk in disks)
			{
				if (disk.IsSDCard)
				{
					// The capability request is started here and not awaited, so several SD cards
					// are queried in parallel.
					Task<DiskCapabilities> diskCapabilitiesTask = GetDiskCapabilitiesAsync(device, disk.Id, ct);
					// Maps the capabilities to the disk or to null. A VapixException from the
					// request is turned into null, so that card is dropped instead of failing the
					// whole list.
					validDiskTasks.Add(
						diskCapabilitiesTask
							.Then(result => HandleFilterDisksWithoutExt4Support(result.FileSystemCapabilities, disk))
							.Catch()
							.Exception<VapixException>(e => TaskBuilder.FromResult<Disk>(null))
					);
				}
				else if (disk.IsNetworkShare)
				{
					// Network shares need no check. They are wrapped in a completed task so they
					// can be awaited with the SD-card tasks.
					validDiskTasks.Add(TaskBuilder.FromResult<Disk>(disk));
				}
				else
				{
					// Disks that are neither SD cards nor network shares get no task, so they are
					// left out of the result.
					Log.Warn($"The disk with id {disk.Id} is neither a SD card nor a network share on {device}");
				}
			}

			// filter possible null reference Disks due to Ext4 check above
			if (!validDiskTasks.Any())
			{
				// With no tasks there are no disks, so an empty list is returned without waiting
				// on anything.
				return new List<Disk>();
			}

			// Results keep the order of the input disks. An exception other than the handled
			// VapixException from any task makes the whole call throw.
			var validDisks = await Task.WhenAll(validDiskTasks);
			// Removes the nulls left by the Ext4 check and by failed capability requests.
			return validDisks.Where(d => d != null).ToList();
		}
	}
}
