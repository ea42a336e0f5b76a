/*
 * Storage on a network share, adding the share's address, path, share name, user name and whether
 * the target is the companion recorder.
 */
using Axis.Vapix.Disks;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage;

internal class NetworkDeviceStorage : StorageBase
{
    /// <summary>
    /// Only the address is null-checked, and the disk must report being a network share.
    /// </summary>
    public NetworkDeviceStorage(
        string address,
        Disk disk,
        bool isDatabaseOk,
        string path,
        bool isCompanionRecorder,
        string userName,
        string share
    )
        : base(disk, isDatabaseOk)
    {
        // Path, user name and share may be null.
        Parameter.RequiresNotNull(address);
        Parameter.Requires(disk.IsNetworkShare);

        Address = address;
        Path = path;
        IsCompanionRecorder = isCompanionRecorder;
        Share = share;
        UserName = userName;
    }

    public string Address { get; }

    public string Path { get; }

    public string Share { get; }

    public string UserName { get; }

    public bool IsCompanionRecorder { get; }
}
