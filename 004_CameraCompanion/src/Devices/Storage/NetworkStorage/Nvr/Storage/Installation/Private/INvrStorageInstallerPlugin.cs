using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation.Private
{
    /// <summary>
    /// Installs recorder storage for the cameras of one storage kind; the installation service runs
    /// every plugin on the whole batch.
    /// </summary>
    internal interface INvrStorageInstallerPlugin
    {
        Task<IEnumerable<CameraInstallResult>> InstallAsync(IEnumerable<WizardCamera> cameras, string sitePassword, CancellationToken ct, int maxAge = 30);
    }
}
