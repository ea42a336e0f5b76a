using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// The members of StorageConfigurationRetriever that its callers use.
    /// </summary>
    internal interface IStorageConfigurationRetriever
    {
        Task<IDictionary<StorageConfiguration, IList<Camera>>> GetStorageConfigurationsAsync(Camera camera);
    }
}
