// Stand-in for the maker's Axis.Vapix disk API: answers the disk requests from the simulated
// device's disks (SimulatedDisks); changes need an administrator account.
namespace Axis.Vapix.Disks
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class DiskClient : IDiskClient
    {
        public Task<IEnumerable<Disk>> ListDisksAsync(VapixDevice device, CancellationToken ct)
        {
            var disks = SimulatedDisks.Of(SimulatedDevices.Authorize(device));
            return Task.FromResult<IEnumerable<Disk>>(disks.Select(d => d.ToDisk()).ToList());
        }

        public Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem, CancellationToken ct)
        {
            var disk = Change(device, diskId);
            if (fileSystem == DiskFileSystem.Unknown || fileSystem == DiskFileSystem.None || disk.TotalSize == 0)
            {
                throw new VapixProtocolException($"Disk {diskId} cannot be formatted to {fileSystem}.");
            }

            // Formatting unmounts the disk, wipes it and mounts it again.
            disk.FileSystem = fileSystem;
            disk.FreeSize = disk.TotalSize;
            disk.Status = DiskStatus.Mounted;
            var simulated = SimulatedDevices.Authorize(device);
            Recordings.SimulatedRecordings.DiskFormatted(simulated, diskId, simulated.UtcNow);
            return Task.CompletedTask;
        }

        public Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            Change(device, diskId).Status = DiskStatus.Mounted;
            return Task.CompletedTask;
        }

        public Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            Change(device, diskId).Status = DiskStatus.UNMOUNTED;
            return Task.CompletedTask;
        }

        public Task<DiskCapabilities> GetCapabilitiesAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            var disk = SimulatedDisks.Find(SimulatedDevices.Authorize(device), diskId);
            var fileSystems = disk.TotalSize == 0
                                  ? new FileSystemCapabilities[0]
                                  : new[] { new FileSystemCapabilities(DiskFileSystem.Vfat, false), new FileSystemCapabilities(DiskFileSystem.Ext4, true) };
            return Task.FromResult(new DiskCapabilities(fileSystems, disk.Encryptable));
        }

        public Task SetRequiredFileSystemAsync(VapixDevice device, string diskId, RequiredFileSystem requiredFileSystem, CancellationToken ct)
        {
            Change(device, diskId).RequiredFileSystem = requiredFileSystem;
            return Task.CompletedTask;
        }

        public Task EnableEncryptionAsync(VapixDevice device, string diskId, string diskPassword, CancellationToken ct)
        {
            var disk = Change(device, diskId);
            if (!disk.Encryptable || string.IsNullOrEmpty(diskPassword))
            {
                throw new VapixProtocolException($"Disk {diskId} cannot be encrypted.");
            }

            // Encrypting formats the disk.
            disk.EncryptionEnabled = true;
            disk.Passphrase = diskPassword;
            disk.FreeSize = disk.TotalSize;
            return Task.CompletedTask;
        }

        public Task DisableEncryptionAsync(VapixDevice device, string diskId, CancellationToken ct)
        {
            var disk = Change(device, diskId);
            disk.EncryptionEnabled = false;
            disk.Passphrase = null;
            disk.FreeSize = disk.TotalSize;
            return Task.CompletedTask;
        }

        public Task ChangeEncryptionPassphraseAsync(VapixDevice device, string diskId, string oldPassphrase, string newPassphrase, CancellationToken ct)
        {
            var disk = Change(device, diskId);
            if (!disk.EncryptionEnabled || disk.Passphrase != oldPassphrase)
            {
                throw new VapixProtocolException($"The old passphrase of disk {diskId} does not match.");
            }

            disk.Passphrase = newPassphrase;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<DiskHealth>> GetDiskHealthAsync(VapixDevice device, CancellationToken ct)
        {
            var disks = SimulatedDisks.Of(SimulatedDevices.Authorize(device)).Where(d => d.TotalSize > 0);
            return Task.FromResult<IEnumerable<DiskHealth>>(disks.Select(d => new DiskHealth(d.Id, d.Status, 35)).ToList());
        }

        private static SimulatedDisk Change(VapixDevice device, string diskId)
            => SimulatedDisks.Find(SimulatedDevices.Authorize(device, UserGroup.Admin), diskId);
    }
}
