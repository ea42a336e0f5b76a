/*
 * Contract for the wizard's firmware work: installing one product's firmware on a camera, or
 * downloading firmwares for several cameras from a product list. Both operations report
 * InstallationStatus per camera through a callback and are cancellable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Web.Firmware;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal interface IFirmwareInstallation
    {
        Task InstallFirmwareAsync(InstallCamera camera, Product productFirmware, Action<InstallationStatus, InstallCamera> installationStatus, CancellationToken ct);
        Task DownloadFirmwaresAsync(System.Collections.Generic.IEnumerable<InstallCamera> cameras, System.Collections.Generic.IEnumerable<Product> productFirmwareList,
            Action<InstallationStatus, InstallCamera> reportStatus, CancellationToken ct);
    }
}
