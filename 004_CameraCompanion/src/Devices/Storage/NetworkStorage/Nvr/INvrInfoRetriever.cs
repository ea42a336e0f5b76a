/*
 * Contract for fetching NVR information: wizard info for a Device through a Try method, and
 * general NVR info for a Camera.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface INvrInfoRetriever
    {
        Task<AccessibleWizardNvrInfo> TryGetWizardNvrInfoAsync(Device device, CancellationToken ct);

        Task<NvrInfoBase> GetNvrInfoAsync(Camera camera, CancellationToken ct);
    }
}
