/*
 * Sets the skip-wizard parameter on one install camera, asynchronously.
 */
using System.Threading.Tasks;

namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface ISkipAcaWizardInstallation
{
    Task SetSkipWizardParameterAsync(InstallCamera installCamera);
}
