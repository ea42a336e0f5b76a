/*
 * Configures a VapixDevice so that its wizard is skipped; the call can be cancelled.
 */
using System.Threading.Tasks;
using Axis.Vapix;


namespace CameraCompanion.SetupWizard.InstallCameras.Private;

internal interface IAcaWizardConfigurator
{
    Task ConfigureWizardToBeSkippedAsync(VapixDevice device, System.Threading.CancellationToken ct);
}
