using CameraCompanion.Cameras;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    /// <summary>
    /// The members of NvrListService that its callers use.
    /// </summary>
    internal interface INvrListService
    {
        Task<IReadOnlyCollection<Device>> ListAccessibleNvrDevicesInSiteAsync();
    }
}
