/*
 * Storage on a network share disk; any other disk fails the requirement check in the constructor.
 */
namespace CameraCompanion.Devices.Storage.Private
{
    using Axis.Core.Contracts;
    using Axis.Vapix.Disks;

    internal class NetworkStorage : Storage
    {
        public NetworkStorage(Disk disk, bool isDatabaseOk) 
            : base(disk, isDatabaseOk)
        {
            Parameter.Requires(disk.IsNetworkShare);
        }
    }
}
