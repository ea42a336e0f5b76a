/*
 * Installs new recorder storage for one wizard camera with an optional day limit, and returns a
 * StreamStorageInfo.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation
{
    internal interface INvrStorageConfigurationService
    {
        Task<StreamStorageInfo> InstallNewStorageAsync(WizardCamera wizardCamera, int? maxDays, CancellationToken ct);
    }
}
