/*
 * Checks a camera's recorder storage, and separately its storage device, returning a bool for
 * each.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrStreamStorageVerifier
    {
        Task<bool> IsStorageOkAsync(Camera camera);
        Task<bool> IsStorageDeviceOkAsync(Camera camera);
    }
}
