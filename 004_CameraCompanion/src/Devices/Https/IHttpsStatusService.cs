using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Https.Private.HttpsStatusService"/> that its callers use.
    /// </summary>
    public interface IHttpsStatusService
    {
        Task<HttpsStatus> GetAsync(string serialNumber, CancellationToken ct);
    }
}
