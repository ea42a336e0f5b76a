using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Services.Rename
{
    /// <summary>
    /// Declares a cancellable asynchronous rename of a device by serial number, returning a bool.
    /// </summary>
    internal interface IRenameNonCameraDeviceService
    {
        Task<bool> RenameAsync(string serialNumber, string name, CancellationToken ct);
    }
}
