using Axis.Vapix.Disks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// The members of SDCardEncryptionOperation that its callers use.
    /// </summary>
    internal interface ISDCardEncryptionOperation : IDeviceOperation
    {
        string Description { get; }

        Task RunAsync(Device device);
    }
}
