// Stand-in for the maker's Axis.Vapix disk API: the disk management requests of a device.
namespace Axis.Vapix.Disks
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IDiskClient
    {
        Task<IEnumerable<Disk>> ListDisksAsync(VapixDevice device, CancellationToken ct);

        Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem, CancellationToken ct);

        Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task<DiskCapabilities> GetCapabilitiesAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task SetRequiredFileSystemAsync(VapixDevice device, string diskId, RequiredFileSystem requiredFileSystem, CancellationToken ct);

        Task EnableEncryptionAsync(VapixDevice device, string diskId, string diskPassword, CancellationToken ct);

        Task DisableEncryptionAsync(VapixDevice device, string diskId, CancellationToken ct);

        Task ChangeEncryptionPassphraseAsync(VapixDevice device, string diskId, string oldPassphrase, string newPassphrase, CancellationToken ct);

        Task<IEnumerable<DiskHealth>> GetDiskHealthAsync(VapixDevice device, CancellationToken ct);
    }
}
