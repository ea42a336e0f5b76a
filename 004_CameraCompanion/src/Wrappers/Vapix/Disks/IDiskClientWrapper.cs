using Axis.Vapix.Disks;
using CameraCompanion.Devices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Devices.ProductInfo;

namespace CameraCompanion.Wrappers.Vapix.Disks
{
    /// <summary>
    /// Disk HTTP client wrapper.
    /// </summary>
    public interface IDiskClientWrapper
    {
        /// <summary>
        /// Gets the disks the are configurable, i.e. that could be unmounted and then formatted.
        /// Disk names returned can be used directly with <see cref="FormatDiskAsync"/> and 
        /// with <see cref="MountDiskAsync"/> for mounting.
        /// </summary>
        Task<IList<Disk>> GetConfigurableDisksAsync(Device device, CancellationToken ct);

        /// <summary>
        /// List installed disks.
        /// </summary>
        Task<IEnumerable<Disk>> ListDisksAsync(Device device, CancellationToken ct);


        /// <summary>
        /// Formats a disk.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="fileSystem">Format to; FAT32, ext3/4, xfs or SDFS.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task FormatDiskAsync(Device device, string diskId, DiskFileSystem fileSystem, CancellationToken ct);


        /// <summary>
        /// Mounts a disk.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task MountDiskAsync(Device device, string diskId, CancellationToken ct);


        /// <summary>
        /// Unmounts a disk.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task UnmountDiskAsync(Device device, string diskId, CancellationToken ct);


        /// <summary>
        /// Sets automatic cleanup.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskGroup">Disk group id.</param>
        /// <param name="cleanupMaxAge">Max age for cleanup.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetAutomaticDiskCleanupAsync(Device device, string diskGroup, int? cleanupMaxAge, CancellationToken ct);


        /// <summary>
        /// Changes disk encryption password.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="oldPassphrase">Old password.</param>
        /// <param name="newPassphrase">New password.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task ChangeEncryptionPassphraseAsync(Device device, string diskId, string oldPassphrase, string newPassphrase, CancellationToken ct);


        /// <summary>
        /// Enables disk encryption.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="diskPassword">Disk password.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task EnableEncryptionAsync(Device device, string diskId, string diskPassword, CancellationToken ct);


        /// <summary>
        /// Disables disk encryption.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task DisableEncryptionAsync(Device device, string diskId, CancellationToken ct);


        /// <summary>
        /// Gets information about current configuration of supported filesystems, encryption, and requirements.
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>A <see cref="DiskCapabilities"/>.</returns>
        Task<DiskCapabilities> GetCapabilitiesAsync(Device device, string diskId, CancellationToken ct);


        /// <summary>
        /// Configure the required filesystem. 
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="diskId">Disk id.</param>
        /// <param name="requiredFileSystem">Required filesystem type (DiskFileSystms) or not required.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        Task SetRequiredFileSystemAsync(Device device, string diskId, RequiredFileSystem requiredFileSystem, CancellationToken ct);

        /// <summary>
        /// List installed disks. Filtered for the different handling of SAN for NVR
        /// </summary>
        Task<IEnumerable<Disk>> ListDisksAsync(Device device, ProductType productType, CancellationToken ct);

        /// <summary>
        /// Gets major disk health attributes of a disk
        /// </summary>
        /// <param name="device">Target device.</param>
        /// <param name="ct"><see cref="CancellationToken"/>.</param>
        /// <returns>Disk attributes related to health</returns>
        Task<IEnumerable<DiskHealth>> GetDiskHealthAsync(Device device, CancellationToken ct);
    }
}
