// Stand-in for the maker's Axis.Vapix disk API: what a disk can be formatted to and whether it
// can be encrypted.
namespace Axis.Vapix.Disks
{
    using System.Collections.Generic;

    public class DiskCapabilities
    {
        public DiskCapabilities(IEnumerable<FileSystemCapabilities> fileSystemCapabilities, bool encryptionSupported)
        {
            FileSystemCapabilities = new List<FileSystemCapabilities>(fileSystemCapabilities);
            EncryptionSupported = encryptionSupported;
        }

        public IReadOnlyList<FileSystemCapabilities> FileSystemCapabilities { get; }

        public bool EncryptionSupported { get; }

        public bool IsEncryptionSupported => EncryptionSupported;
    }

    public class FileSystemCapabilities
    {
        public FileSystemCapabilities(DiskFileSystem fileSystem, bool requiredFileSystemSupported)
        {
            FileSystem = fileSystem;
            RequiredFileSystemSupported = requiredFileSystemSupported;
        }

        public DiskFileSystem FileSystem { get; }

        public bool RequiredFileSystemSupported { get; }
    }

    public class DiskHealth
    {
        public DiskHealth(string diskId, DiskStatus diskStatus, int temperature)
        {
            DiskId = diskId;
            DiskStatus = diskStatus;
            Temperature = temperature;
        }

        public string DiskId { get; }

        public DiskStatus DiskStatus { get; }

        /// <summary>Degrees Celsius.</summary>
        public int Temperature { get; }
    }
}
