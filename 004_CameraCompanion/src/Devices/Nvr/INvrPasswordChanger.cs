using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Nvr
{
    /// <summary>
    /// The members of NvrPasswordChanger that its callers use.
    /// </summary>
    internal interface INvrPasswordChanger
    {
        Task ChangePasswordAsync(string oldPassword, string newPassword);
    }
}
