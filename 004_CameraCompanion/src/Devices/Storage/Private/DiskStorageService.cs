/*
 * Handles disk work on a device: listing configurable disks, mounting, unmounting, formatting, and
 * reading and writing automatic cleanup settings. Disk calls convert the Device to a VapixDevice
 * and delegate to the disk client. Cleanup settings go through the parameter client as dotted
 * "Storage.group.name" keys. Disk selection is a two-step pass: list the disks, then keep network
 * shares as they are. SD cards are kept only when their capabilities report ext4. Any other kind
 * of disk is dropped with a warning.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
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
using CameraCompanion.Devices.Parameters;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class DiskStorageService : IDiskStorageService
    {
        private readonly IDiskClient diskClient;
        private readonly IDeviceParamClient paramClient;
        private readonly ICameraConverter cameraConverter;

        public DiskStorageService(IDiskClient diskClient, IDeviceParamClient paramClient, ICameraConverter cameraConverter)
        {
            this.diskClient = diskClient;
            this.paramClient = paramClient;
            this.cameraConverter = cameraConverter;
        }

        /// <summary>
        /// A failure to list disks is logged and propagates. A failed capability lookup for a
        /// single SD card drops only that card.
        /// </summary>
        public async Task<IList<Disk>> GetConfigurableDisksAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            IEnumerable<Disk> disks = await ListDisksAsync(device, ct);

            return await RetrieveValidDisksAsync(device, disks, ct);
        }

        public Task MountDiskAsync(Device device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            Log.Info($"Mount disk {diskId} on device: {device}");

            VapixDevice vapixDevice = cameraConverter.ToVapixDevice(device);
            return diskClient.MountDiskAsync(vapixDevice, diskId, ct);
        }

        public async Task UnmountDiskAsync(Device device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            Log.Info($"Unmounting disk {diskId} on device: {device}");

            VapixDevice vapixDevice = cameraConverter.ToVapixDevice(device);
            await diskClient.UnmountDiskAsync(vapixDevice, diskId, ct);
        }

        public Task FormatDiskAsync(Device device, string diskId, DiskFileSystem fileSystem)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));
            // An Unknown file system fails this precondition before any device call is made.
            Parameter.Requires(fileSystem != DiskFileSystem.Unknown, "The file system format has to be defined");

            Log.Info($"Format disk {diskId} on device {device} to {fileSystem}");

            VapixDevice vapixDevice = cameraConverter.ToVapixDevice(device);
            // CancellationToken.None is passed, so callers have no token with which to cancel a
            // format.
            return diskClient.FormatDiskAsync(vapixDevice, diskId, fileSystem, CancellationToken.None);
        }

        /// <summary>
        /// Turns on fifo cleanup for the group and sets its maximum age in one parameter write. For
        /// example, cleanupMaxAge 30 with group "G" writes Storage.G.CleanupPolicyActive=fifo and
        /// Storage.G.CleanupMaxAge=30.
        /// </summary>
        public Task SetAutomaticDiskCleanupAsync(Device device, string diskGroup, int? cleanupMaxAge = null)
        {
            // If no value is submitted the SDK has some problems with null
            // values so a default value will be used instead. The default
            // value and the range is documented in the device API.
            if (cleanupMaxAge == null)
            {
                cleanupMaxAge = 7000;
            }

            // A value of 0, a negative value or one above 7000 fails here, before anything is sent
            // to the device.
            Parameter.Requires(cleanupMaxAge > 0 && cleanupMaxAge <= 7000, "cleanupMaxAge must be in interval 1 - {0} but was {1}", 7000, cleanupMaxAge);

            NameValueCollection parameters = new NameValueCollection();
            // nameof(Storage) is just the literal "Storage", used as the parent group of both
            // keys.
            parameters.Add(ComposeParameters(nameof(Storage), diskGroup, "CleanupPolicyActive"), "fifo");
            // The invariant culture makes the number's text independent of the current culture.
            parameters.Add(ComposeParameters(nameof(Storage), diskGroup, "CleanupMaxAge"), cleanupMaxAge.Value.ToString(CultureInfo.InvariantCulture));

            return paramClient.SetParametersAsync(device, parameters, CancellationToken.None);
        }

        /// <summary>
        /// Reads both the policy key and the age key for the group. The result is null unless the
        /// policy is fifo and the age parses as an integer.
        /// </summary>
        public Task<int?> GetAutomaticDiskCleanupMaxAgeAsync(Device device, string diskGroup, CancellationToken ct)
        {
            var parametersToRetrieve = new List<string>
                                           {
                                               ComposeParameters(nameof(Storage), diskGroup, "CleanupPolicyActive"),
                                               ComposeParameters(nameof(Storage), diskGroup, "CleanupMaxAge")
                                           };

            // The parse is chained onto the parameter request's result, so callers get the parsed
            // age and not the raw collection.
            return paramClient.GetParametersAsync(device, parametersToRetrieve, ct).Then(response => ParseCleanupMaxAgeResponse(response, diskGroup));
        }

        /// <summary>
        /// Returns null for a disk whose reported file systems lack ext4, and the caller removes
        /// such entries after awaiting all tasks. An empty capabilities list also yields null.
        /// </summary>
        private static Disk HandleFilterDisksWithoutExt4Support(IEnumerable<FileSystemCapabilities> fileSystems, Disk disk)
        {
            if (fileSystems.Any(s => s.FileSystem == DiskFileSystem.Ext4) == false)
            {
                return null;
            }

            return disk;
        }

        /// <summary>
        /// Example: policy "FIFO" with age "30" gives 30, because the policy match ignores case.
        /// Policy "none", age "abc", or either key missing from the response gives null and an info
        /// log.
        /// </summary>
        private static int? ParseCleanupMaxAgeResponse(NameValueCollection parameters, string diskGroup)
        {
            string policyParam = ComposeParameters(nameof(Storage), diskGroup, "CleanupPolicyActive");
            string maxAgeParam = ComposeParameters(nameof(Storage), diskGroup, "CleanupMaxAge");

            string policyValue = parameters[policyParam];
            string maxAgeValue = parameters[maxAgeParam];

            if (!string.IsNullOrWhiteSpace(policyValue) && !string.IsNullOrWhiteSpace(maxAgeValue))
            {
                bool isParsed = int.TryParse(maxAgeValue, out int cleanupMaxAge);
                bool isFifo = policyValue.Equals("fifo", StringComparison.OrdinalIgnoreCase);
                if (isParsed && isFifo)
                {
                    return cleanupMaxAge;
                }
            }

            Log.Info("Could not get the clean up maximum age");
            return null;
        }

        /// <summary>
        /// Joins the parts with dots; ("Storage", "G", "CleanupMaxAge") gives
        /// "Storage.G.CleanupMaxAge". A null group adds nothing, which leaves
        /// "Storage..CleanupMaxAge".
        /// </summary>
        private static string ComposeParameters(string parentGroup, string group, string parameter)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(parentGroup);
            sb.Append(".");
            sb.Append(group);
            sb.Append(".");
            sb.Append(parameter);
            return sb.ToString();
        }

        private Task<DiskCapabilities> GetDiskCapabilitiesAsync(Device device, string diskId, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));
            Parameter.RequiresNotNullOrWhiteSpace(diskId, nameof(diskId));

            Log.Info($"Get capabilities for disk {diskId} on device: {device}");

            VapixDevice vapixDevice = cameraConverter.ToVapixDevice(device);

            return diskClient.GetCapabilitiesAsync(vapixDevice, diskId, ct);
        }

        /// <summary>
        /// The VapixException is rethrown unchanged after logging, so GetConfigurableDisksAsync
        /// fails as a whole when listing fails.
        /// </summary>
        private async Task<IEnumerable<Disk>> ListDisksAsync(Device device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device, nameof(device));

            try
            {
                VapixDevice vapixDevice = cameraConverter.ToVapixDevice(device);

                return await diskClient.ListDisksAsync(vapixDevice, ct);
            }
            catch (VapixException e)
            {
                Log.Warn($"Could not list disks on {device}. Error {e}");
                throw;
            }
        }

        /// <summary>
        /// Builds one task per SD card or network share and awaits them together, so lookups for
        /// several SD cards run at the same time. Task.WhenAll keeps the listed order, and removing
        /// null entries drops SD cards without ext4 or whose lookup failed.
        /// </summary>
        private async Task<IList<Disk>> RetrieveValidDisksAsync(Device device, IEnumerable<Disk> disks, CancellationToken ct)
        {
            IList<Task<Disk>> tasks = new List<Task<Disk>>();

            foreach (Disk disk in disks)
            {
                if (disk.IsSDCard)
                {
                    Task<DiskCapabilities> getNetworkStorageCapabilities = GetDiskCapabilitiesAsync(device, disk.Id, ct);
                    // A VapixException from the capability lookup is turned into a null result, so
                    // one bad card does not fail the whole WhenAll.
                    tasks.Add(
                        getNetworkStorageCapabilities
                            .Then(result => HandleFilterDisksWithoutExt4Support(result.FileSystemCapabilities, disk))
                            .Catch()
                            .Exception<VapixException>(e => TaskBuilder.FromResult<Disk>(null)));
                }
                else if (disk.IsNetworkShare)
                {
                    tasks.Add(TaskBuilder.FromResult<Disk>(disk));
                }
                else
                {
                    Log.Warn($"The disk with id {disk.Id} is neither a SD card nor a network share on {device}");
                }
            }

            // Returns an empty list when no disk qualified, which includes a device that lists no
            // disks at all.
            if (tasks.Any() == false)
            {
                return new List<Disk>();
            }

            return (await Task.WhenAll(tasks)).Where(d => d != null).ToList();
        }
    }
}
