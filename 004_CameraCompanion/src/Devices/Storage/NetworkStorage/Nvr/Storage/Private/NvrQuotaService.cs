/*
 * Applies one shared recording quota to an NVR's network shares and storage volumes.
 * UpdateQuotaAsync reads the NVR's capabilities and stops early when disk support is reported.
 * Otherwise it lists shares, volumes and, when volumes exist, their current recording limits, then
 * asks NvrQuotaCalculator for a per-segment quota. The segment filterer splits the lists into
 * existing and new groups, and each group goes through SetQuotaAsync. Shares are updated through
 * the storage service and volumes through the recording storage client, with every failure folded
 * into one boolean result.
 */
using Axis.Core.Logging;
using Axis.Vapix.Recordings.Storage;
using CameraCompanion.Devices.Storage.Nvr;
using ByteSizeLib;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.Nvr.System;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Private
{
    internal class NvrQuotaService : INvrQuotaService
    {
        private readonly INvrStorageService nvrStorageService;
        private readonly INvrStorageVolumeClientWrapper storageVolumeClientWrapper;
        private readonly INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper;
        private readonly IStorageSegmentFilterer storageSegmentFilterer;
        private readonly INvrSystemService nvrSystemService;

        public NvrQuotaService(
            INvrStorageService nvrStorageService,
            INvrStorageVolumeClientWrapper storageVolumeClientWrapper,
            INvrRecordingStorageClientWrapper nvrRecordingStorageClientWrapper,
            IStorageSegmentFilterer storageSegmentFilterer,
            INvrSystemService nvrSystemService
        )
        {
            this.nvrStorageService = nvrStorageService;
            this.storageVolumeClientWrapper = storageVolumeClientWrapper;
            this.nvrRecordingStorageClientWrapper = nvrRecordingStorageClientWrapper;
            this.storageSegmentFilterer = storageSegmentFilterer;
            this.nvrSystemService = nvrSystemService;
        }

        public async Task<bool> UpdateQuotaAsync(Device nvr, CancellationToken ct)
        {

            Axis.Core.Contracts.Parameter.RequiresNotNull(nvr, nameof(nvr));

            var nvrSystemCapabilities = await nvrSystemService.GetCapabilitiesAsync(nvr, ct);

            // NVRs reporting disk support get no quota change, and this still counts as success.
            if (nvrSystemCapabilities.SupportsDiskCgi)
            {
                //We don't support this for disks.
                return true;
            }

            var networkShares = await nvrStorageService.ListSharesAsync(nvr, ct);

            var storageVolumes = await storageVolumeClientWrapper.ListStorageVolumesAsync(nvr, ct);

            // Limits are fetched only when at least one volume exists; otherwise the filterer
            // receives an empty sequence.
            var storageLimits = storageVolumes.Any()
                ? (await nvrRecordingStorageClientWrapper.GetRecordingStorageLimitsAsync(nvr, ct)).Data
                : Enumerable.Empty<StorageLimit>();

            // Shares and volumes are counted together, so each gets an equal slice; two shares and
            // one volume divide the usable capacity by three.
            var totalStorageSegments = networkShares.Count + storageVolumes.Count();

            // Returns 0 when there are no segments; the calculator's precondition requires the
            // reported capacity to exceed its reserve.
            var quotaInMB = NvrQuotaCalculator.GetQuotaInMB(totalStorageSegments, nvrSystemCapabilities.StorageCapacityInMB);

            // The existing group is handled before the new group, and both run even if the first
            // reports failure; the filterer receives the same lists plus the quota and decides
            // each group's members.
            var resultExistingQuota = await SetQuotaOnExistingStorageSegmentsAsync(nvr, networkShares, storageVolumes, storageLimits, quotaInMB, ct);
            var resultNewQuota = await SetQuotaOnNewStorageSegmentsAsync(nvr, networkShares, storageVolumes, storageLimits, quotaInMB, ct);

            return resultExistingQuota && resultNewQuota;
        }

        private async Task<bool> SetQuotaOnExistingStorageSegmentsAsync(
            Device nvr,
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            IEnumerable<StorageLimit> storageLimits,
            int quotaInMB,
            CancellationToken ct
        ) => await SetQuotaAsync(nvr,
                networkShares: storageSegmentFilterer.GetExistingNetworkShares(networkShares, quotaInMB),
                storageVolumes: storageSegmentFilterer.GetExistingStorageVolumes(storageVolumes, storageLimits, quotaInMB),
                quotaInMB: quotaInMB,
                ct: ct
            ).ConfigureAwait(false);

        private async Task<bool> SetQuotaOnNewStorageSegmentsAsync(
            Device nvr,
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            IEnumerable<StorageLimit> storageLimits,
            int quotaInMB,
            CancellationToken ct
        ) => await SetQuotaAsync(nvr,
                networkShares: storageSegmentFilterer.GetNewNetworkShares(networkShares, quotaInMB),
                storageVolumes: storageSegmentFilterer.GetNewStorageVolumes(storageVolumes, storageLimits, quotaInMB),
                quotaInMB: quotaInMB,
                ct: ct
            ).ConfigureAwait(false);

        /// <summary>
        /// Shares are updated before volumes, and volume updates still run if a share update
        /// failed.
        /// </summary>
        private async Task<bool> SetQuotaAsync(
            Device nvr,
            IEnumerable<NvrListedNetworkShareInfo> networkShares,
            IEnumerable<NvrStorageVolumeInfo> storageVolumes,
            int quotaInMB,
            CancellationToken ct
        )
        {
            var shareResult = await SetQuotaOnNetworkSharesAsync(nvr, networkShares, quotaInMB, ct);
            var volumeResult = await SetQuotaOnStorageVolumesAsync(nvr, storageVolumes, quotaInMB, ct);

            return shareResult && volumeResult;
        }

        private async Task<bool> SetQuotaOnNetworkSharesAsync(Device nvr, IEnumerable<NvrListedNetworkShareInfo> networkShares, int quotaInMB, CancellationToken ct)
        {
            // An empty group counts as success, with no log line and no device calls.
            if (!networkShares.Any())
            {
                return true;
            }

            // Shares are identified in the log by their MacAddress.
            var macAddresses = string.Join(", ", networkShares.Select(s => s.MacAddress));

            Log.Info($"Setting quota on network shares {macAddresses} to {quotaInMB} MB on {nvr}.");

            var allSuccessful = true;
            // Every share is attempted even after one fails; the flag only records that some
            // update returned false.
            foreach (var share in networkShares)
            {
                if (!await nvrStorageService.UpdateShareAsync(nvr, new NvrNetworkShareParameters(share.MacAddress, quotaInMB), ct))
                {
                    allSuccessful = false;
                }
            }

            if (!allSuccessful)
            {
                Log.Warn($"Network share quotas could not be set on {nvr}.");
            }

            return allSuccessful;
        }

        private async Task<bool> SetQuotaOnStorageVolumesAsync(Device nvr, IEnumerable<NvrStorageVolumeInfo> storageVolumes, int quotaInMB, CancellationToken ct)
        {
            if (!storageVolumes.Any())
            {
                return true;
            }

            // The recording storage client takes its limit in kilobytes, so the MB quota is
            // converted through ByteSize and truncated to long.
            var quotaInKB = (long)ByteSize.FromMegaBytes(quotaInMB).KiloBytes;

            // Volumes are labelled by MacAddress in the log, while the update below targets each
            // volume's StorageId.
            var volumeIds = string.Join(", ", storageVolumes.Select(v => v.MacAddress));

            Log.Info($"Setting quota on storage volumes {volumeIds} to {quotaInMB} MB on {nvr}.");

            var allSuccessful = true;
            foreach (var volume in storageVolumes)
            {
                // As with shares, every volume is tried, and a single false makes the whole result
                // false.
                if (!await nvrRecordingStorageClientWrapper.SetRecordingStorageLimitAsync(nvr, volume.StorageId, quotaInKB, ct))
                {
                    allSuccessful = false;
                }
            }

            if (!allSuccessful)
            {
                Log.Warn($"Storage volume quotas could not be set on {nvr}.");
            }
            return allSuccessful;
        }
    }
}
