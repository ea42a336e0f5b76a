using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Firmware;
using CameraCompanion.Devices.Refresh;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    /// <summary>
    /// The members of ChangeSDCardStorageService that its callers use.
    /// </summary>
    internal interface IChangeSDCardStorageService
    {
        Task ChangeConfigurationAsync(Camera camera, bool isSDCardEncryptionAllowed, IDictionary<StorageConfiguration, IList<Camera>> sdCardConfigurations, CancellationToken ct);
    }
}
