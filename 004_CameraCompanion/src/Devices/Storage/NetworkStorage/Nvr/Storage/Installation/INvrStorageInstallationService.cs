/*
 * Prepares recorder storage for a set of wizard cameras using a password, and returns the cameras
 * as an updated list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation
{
    public interface INvrStorageInstallationService
    {
        Task<List<WizardCamera>> PrepareNvrStorageAndGetUpdatedCamerasAsync(IEnumerable<WizardCamera> cameras, string password, CancellationToken ct);
    }
}
