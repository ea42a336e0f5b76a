/*
 * Gets recorder info for a Device, either as an AccessibleWizardNvrInfo for the wizard or as the
 * general NvrInfoBase.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public interface INvrInfoRetriever
    {
        Task<AccessibleWizardNvrInfo> TryGetWizardNvrInfoAsync(Device device, CancellationToken ct);
        Task<NvrInfoBase> GetNvrInfoAsync(Device device, CancellationToken ct);
    }
}
