using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Nvr
{
    /// <summary>
    /// The site's recorders (non-camera devices of type PritaRo); implemented by NvrService.
    /// </summary>
    public interface INvrService
    {
        IReadOnlyCollection<Device> Devices { get; }

        bool TryGetDevice(string serialNumber, out Device device);

        Task<Device> TryGetDeviceByCameraSerialNumberAsync(string cameraSerialNumber);
    }
}
