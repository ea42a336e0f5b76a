/*
 * Reads and applies a camera's recording storage setup. Retrieval combines cached disk info, the
 * device's live network share list and the selected-storage database state into one
 * StorageConfiguration per SD card and per bound network share. Applying a configuration picks one
 * of three paths by its kind: prepare an SD card, re-prepare an existing share, or create a new
 * share. The share paths then fetch the share list again, look the share up by nice name and build
 * the returned configuration from it. Preparation and device errors are logged, then mostly
 * rethrown as StorageConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Wrappers.Vapix.Disks;
using Axis.Core.Logging;
using Axis.Vapix;
using Axis.Vapix.Disks;
using Axis.Vapix.Shares;

namespace CameraCompanion.Devices.Storage.Private
{
    /// <summary>
    /// Holds no mutable state: every call works only from its arguments and the injected services.
    /// </summary>
    internal class StorageConfigurationService : IStorageConfigurationService
    {
        /// <summary>
        /// Disk info is read from this cache by camera serial number, so retrieval can see cached
        /// disk state while shares are fetched live from the device.
        /// </summary>
        private readonly IDiskCache diskCache;
        private readonly IDiskClientWrapper diskClientWrapper;
        private readonly INetworkShareService networkShareService;
        private readonly IPrepareStorageService prepareStorageService;
        private readonly INasService nasService;
        private readonly ISelectedStorageService selectedStorageService;

        public StorageConfigurationService(
            IDiskCache diskCache,
            IDiskClientWrapper diskClientWrapper,
            INetworkShareService networkShareService,
            IPrepareStorageService prepareStorageService,
            INasService nasService,
            ISelectedStorageService selectedStorageService)
        {
            this.diskCache = diskCache;
            this.diskClientWrapper = diskClientWrapper;
            this.networkShareService = networkShareService;
            this.prepareStorageService = prepareStorageService;
            this.nasService = nasService;
            this.selectedStorageService = selectedStorageService;
        }

        /// <summary>
        /// A DeviceDiskException is wrapped in StorageConfigurationException, while a
        /// VapixException is logged and rethrown with "throw;" so its stack is kept. Share-listing
        /// errors are already wrapped by RetrieveNetworkSharesAsync before they get here.
        /// </summary>
        public async Task<IList<StorageConfiguration>> RetrieveStorageConfigurationsAsync(
            Camera camera,
            CancellationToken ct)
        {
            try
            {
                var disks = (await diskCache.GetDiskInfoAsync(camera.SerialNumber)).Disks;
                var shares = await RetrieveNetworkSharesAsync(camera, ct);
                // Pairs each disk object with its own CleanupMaxAge. The builder finds entries by
                // reference equality with the same disk objects, so every disk it visits has an
                // entry.
                var cleanUpDiskMaxAgeAndDisk = new List<CleanUpMaxAgeDisk>();
                foreach (var disk in disks)
                {
                    var cleanUpMaxAge = disk.CleanupMaxAge;
                    cleanUpDiskMaxAgeAndDisk.Add(new CleanUpMaxAgeDisk(disk, cleanUpMaxAge));
                }
                return await BuildStorageConfigurationsAsync(camera, disks, shares, cleanUpDiskMaxAgeAndDisk, ct);
            }
            catch (DeviceDiskException e)
            {
                Log.Warn(string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed retrieve storage configurations for camera: {0}, Error={1}.",
                    camera,
                    e));
                throw new StorageConfigurationException(e.Message, e);
            }
            catch (VapixException e)
            {
                Log.Warn(string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed retrieve storage configurations for camera: {0}, Error={1}.",
                    camera,
                    e));
                throw;
            }
        }

        /// <summary>
        /// The order of checks matters: IsSDCard is tested before IsNetworkShare. A configuration
        /// that is neither throws InvalidOperationException.
        /// </summary>
        public async Task<StorageConfiguration> SetStorageConfigurationAsync(
            StorageConfiguration configuration,
            Camera camera,
            CancellationToken ct)
        {
            if (configuration.IsSDCard)
            {
                return await SetSDCardConfigurationAsync(configuration, camera, ct);
            }

            if (configuration.IsNetworkShare)
            {
                if (configuration.IsConfigured)
                {
                    return await SetConfiguredNasConfigurationAsync(configuration, camera, ct);
                }
                return await SetNasConfigurationAsync(configuration, camera, ct);
            }
            throw new InvalidOperationException("Unexpected storage configuration");
        }

        /// <summary>
        /// Disks that are neither SD cards nor network shares are skipped without any message, and
        /// results keep the disk order.
        /// </summary>
        private async Task<IList<StorageConfiguration>> BuildStorageConfigurationsAsync(
            Camera camera,
            IEnumerable<Disk> disks,
            IEnumerable<NetworkShare> networkShares,
            IEnumerable<CleanUpMaxAgeDisk> cleanUpMaxAgeList,
            CancellationToken ct)
        {
            var storageConfigurations = new List<StorageConfiguration>();
            var selectedStorages = await selectedStorageService.GetSelectedStoragesAsync(camera.SerialNumber);
            foreach (var disk in disks)
            {
                // True only when a selected storage has this disk's VAPIX id and IsDatabaseOk is
                // false. With no match, null == false gives false, so unselected disks never
                // report a database error.
                var hasDatabaseError = (selectedStorages.Keys.FirstOrDefault(storage => storage.VapixDiskId == disk.Id)?.IsDatabaseOk == false);

                if (disk.IsSDCard)
                {
                    // The First lookup can't fail here, because the cleanup list was built from
                    // the same disks sequence.
                    var sdCardConfiguration = new StorageConfiguration(disk, hasDatabaseError)
                    {
                        CleanUpMaxAgeForDisk = cleanUpMaxAgeList.First(cleanUpDisk => cleanUpDisk.Disk == disk).CleanUpMaxAge
                    };
                    storageConfigurations.Add(sdCardConfiguration);
                    continue;
                }

                if (disk.IsNetworkShare)
                {
                    var share = networkShares.FirstOrDefault(net => net.DiskId == disk.Id);
                    if (share == null || !share.IsBound)
                    {
                        // Only display share if it's bound to VAPIX.
                        continue;
                    }
                    // Each bound share costs one awaited NAS check in turn, so retrieval time
                    // grows with the number of shares.
                    var nasStorageConfiguration = await GetNasStorageConfigurationAsync(disk, share, hasDatabaseError, ct);

                    nasStorageConfiguration.CleanUpMaxAgeForDisk = cleanUpMaxAgeList.First(cleanUpDisk => cleanUpDisk.Disk == disk).CleanUpMaxAge;

                    storageConfigurations.Add(nasStorageConfiguration);
                }
            }

            return storageConfigurations;
        }

        /// <summary>
        /// Re-prepares a share the camera already knows. The share is then fetched again by nice
        /// name, and the disk is mounted if the incoming configuration marked it Unavailable. The
        /// result always reports no database error.
        /// </summary>
        private async Task<StorageConfiguration> SetConfiguredNasConfigurationAsync(
            StorageConfiguration configuration,
            Camera camera,
            CancellationToken ct)
        {
            Log.Info("Preparing the already-connected network share camera: {0}", camera);
            var shareDisk = configuration.Disk;
            var share = configuration.NetworkShare;
            try
            {
                var device = camera.Device;
                await prepareStorageService.PrepareNetworkShareAsync(device, shareDisk, ct, configuration.CleanUpMaxAgeForDisk);
                // The share is looked up after preparation, so the returned configuration reflects
                // the device's state after preparing.
                var networkShare = await GetNetworkShareByNiceNameAsync(camera, share.NiceName);
                // This status comes from the caller's configuration and is not re-read after
                // preparation.
                if (configuration.Disk.Status == DiskStatus.Unavailable)
                {
                    await TryMountDiskAsync(camera, configuration.Disk.Id, ct);
                }
                return await GetNasStorageConfigurationAsync(shareDisk, networkShare, false, ct);
            }
            catch (PrepareStorageException e)
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed to configure a connected share for camera: {0}, Error={1}.",
                    camera,
                    e);
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }
        }

        /// <summary>
        /// Mounting is best effort. A VapixException is only logged, and the caller goes on to
        /// build a configuration anyway. Any other exception still propagates.
        /// </summary>
        private async Task TryMountDiskAsync(Camera camera, string diskId, CancellationToken ct)
        {
            try
            {
                await diskClientWrapper.MountDiskAsync(camera.Device, diskId, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Failed to mount share for camera: {camera}. {e}.");
            }
        }

        /// <summary>
        /// Creates a share from NetworkShareInfo. The prepared disk returned by the service is
        /// paired with the share found by that info's nice name.
        /// </summary>
        private async Task<StorageConfiguration> SetNasConfigurationAsync(
            StorageConfiguration configuration,
            Camera camera,
            CancellationToken ct)
        {
            try
            {
                var shareDisk = await prepareStorageService.PrepareNewNetworkShareAsync(
                    camera.Device,
                    configuration.NetworkShareInfo,
                    ct,
                    configuration.CleanUpMaxAgeForDisk);
                var networkShare = await GetNetworkShareByNiceNameAsync(camera, configuration.NetworkShareInfo.NiceName);
                // CancellationToken.None is passed, so the caller's token no longer applies to the
                // NAS check once preparation has succeeded.
                return await GetNasStorageConfigurationAsync(shareDisk, networkShare, false, CancellationToken.None);
            }
            catch (PrepareStorageException e)
            {
                var message = string.Format(
                    CultureInfo.InvariantCulture,
                    "Failed to configure a new share for camera: {0}, Error={1}.",
                    camera,
                    e);
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }
        }

        /// <summary>
        /// Asks the NAS service whether the share's address supports automatic configuration and
        /// stores that flag in the new configuration.
        /// </summary>
        private async Task<StorageConfiguration> GetNasStorageConfigurationAsync(Disk disk, NetworkShare networkShare, bool hasDatabaseError, CancellationToken ct)
        {
            var isAutoConfigurable = await nasService.IsAutoConfigurableNasAsync(networkShare.Address, ct);
            return new StorageConfiguration(disk, networkShare, isAutoConfigurable, hasDatabaseError);
        }

        /// <summary>
        /// Prepares just the one disk in a single-item list and carries HasDatabaseError over from
        /// the input. VAPIX protocol and preparation errors become StorageConfigurationException
        /// with the cause attached.
        /// </summary>
        private async Task<StorageConfiguration> SetSDCardConfigurationAsync(
            StorageConfiguration configuration,
            Camera camera,
            CancellationToken ct)
        {
            try
            {
                var preparedStorage = await prepareStorageService.PrepareSDCardsAsync(
                    camera.Device,
                    new List<Disk>{configuration.Disk},
                    ct,
                    configuration.CleanUpMaxAgeForDisk);
                // Only the first prepared disk is used. An empty result falls through to the
                // generic failure below.
                if (preparedStorage.Any())
                {
                    return new StorageConfiguration(preparedStorage.First(), configuration.HasDatabaseError);
                }
            }
            catch (VapixProtocolException e)
            {
                var message =
                    "Failed to configure SD card storage for camera: {0}, Error={1}."
                        .FormatInvariant(camera, e);
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }
            catch (PrepareStorageException e)
            {
                var message =
                    "Failed to configure SD card storage for camera: {0}, Error={1}."
                        .FormatInvariant(camera, e);
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }

            // Reached only when preparation returned no disks. The exception then has no inner
            // exception.
            var genericMessage = "Failed to configure SD card storage for camera: {0}."
                .FormatInvariant(camera);
            Log.Warn(genericMessage);
            throw new StorageConfigurationException(genericMessage, null);
        }

        /// <summary>
        /// Fetches the full share list each time without the caller's token. The match is an exact,
        /// case-sensitive string comparison, and null is returned when no share has that nice name.
        /// </summary>
        private async Task<NetworkShare> GetNetworkShareByNiceNameAsync(Camera camera, string niceName)
        {
            return (await RetrieveNetworkSharesAsync(camera, CancellationToken.None))
                .FirstOrDefault(d => d.NiceName == niceName);
        }

        /// <summary>
        /// Both listing failures are wrapped in StorageConfigurationException, so callers never see
        /// the raw DeviceDiskException or VapixException from this call.
        /// </summary>
        private async Task<IEnumerable<NetworkShare>> RetrieveNetworkSharesAsync(
            Camera camera,
            CancellationToken ct)
        {
            try
            {
                var networkShares = await networkShareService.ListNetworkSharesAsync(camera.Device, ct);
                return networkShares;
            }
            catch (DeviceDiskException e)
            {
                // The message is formatted with string.Format first, and FormatInvariant is then
                // called with no arguments.
                var message = string.Format("Unable to list network shares due to storage error on {0}.",
                    camera.Device).FormatInvariant();
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }
            catch (VapixException e)
            {
                var message =
                    "Failed to retrieve network shares from {0}, Error={1}."
                        .FormatInvariant(camera.Device, e);
                Log.Warn(message);
                throw new StorageConfigurationException(message, e);
            }
        }

        /// <summary>
        /// Keeps a disk together with its cleanup maximum age, so the builder can set
        /// CleanUpMaxAgeForDisk without reading the disk again. A null age is kept as null.
        /// </summary>
        private class CleanUpMaxAgeDisk
        {
            public CleanUpMaxAgeDisk(Disk disk, int? cleanUpMaxAge)
            {
                CleanUpMaxAge = cleanUpMaxAge;
                Disk = disk;
            }

            public Disk Disk { get; }

            public int? CleanUpMaxAge { get; }
        }
    }
}
