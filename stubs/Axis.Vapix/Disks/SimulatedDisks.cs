// Stand-in for the maker's Axis.Vapix disk API: the disks of each simulated device. Cameras have
// an SD card slot and a network share entry; a recorder with the Storage capability has an
// internal disk. One of the device's tables (SimulatedDevice.Table).
namespace Axis.Vapix.Disks
{
    using System.Collections.Generic;
    using System.Linq;
    using Axis.Vapix.Simulation;

    public static class SimulatedDisks
    {
        public static List<SimulatedDisk> Of(SimulatedDevice device) => device.Table(nameof(SimulatedDisks), () => Seed(device));

        public static SimulatedDisk Find(SimulatedDevice device, string diskId)
        {
            var disk = Of(device).FirstOrDefault(d => d.Id == diskId);
            if (disk == null)
            {
                throw new VapixProtocolException($"No disk {diskId} on {device.SerialNumber}.");
            }

            return disk;
        }

        private static List<SimulatedDisk> Seed(SimulatedDevice device)
        {
            var disks = new List<SimulatedDisk>();
            if (device.ProductType == "Camera")
            {
                disks.Add(new SimulatedDisk { Id = Disk.SDCardId, Group = "S0", TotalSize = 31_250_000, FreeSize = 30_000_000, FileSystem = DiskFileSystem.Vfat, Encryptable = true });
                disks.Add(new SimulatedDisk { Id = Disk.NetworkShareId, Group = "S1", Status = DiskStatus.NotAvailable, FileSystem = DiskFileSystem.Unknown });
            }
            else if (device.HasCapability("Storage"))
            {
                disks.Add(new SimulatedDisk { Id = "HDD_DISK", Group = "S0", TotalSize = 976_562_500, FreeSize = 976_000_000, FileSystem = DiskFileSystem.Ext4, Encryptable = true });
            }

            return disks;
        }
    }

    public class SimulatedDisk
    {
        public string Id { get; set; }

        public string Group { get; set; }

        public long TotalSize { get; set; }

        public long FreeSize { get; set; }

        public DiskStatus Status { get; set; } = DiskStatus.Mounted;

        public DiskFileSystem FileSystem { get; set; }

        public RequiredFileSystem RequiredFileSystem { get; set; }

        public int CleanupMaxAge { get; set; }

        public bool Encryptable { get; set; }

        public bool EncryptionEnabled { get; set; }

        public string Passphrase { get; set; }

        public Disk ToDisk() => new Disk(Id, Id, TotalSize, FreeSize, 0, CleanupMaxAge, CleanupMaxAge > 0 ? CleanupPolicy.Fifo : CleanupPolicy.None, Status,
                                         TotalSize > 0 && FreeSize == 0, false, false, FileSystem, Group, RequiredFileSystem, EncryptionEnabled, Encryptable);
    }
}
