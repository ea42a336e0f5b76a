/*
 * Builds WizardCamera objects from one of three sources: a camera item view model, an
 * InstallCamera, or an existing Camera plus model, port and view flags, source count, firmware
 * version, original-site address, capabilities and product type.
 */
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SetupWizard.InstallCameras;


namespace CameraCompanion.SetupWizard;

internal interface IWizardCameraFactory
{
    WizardCamera Create(ICameraItemViewModel camera);

    WizardCamera Create(InstallCamera c);

    WizardCamera Create(Camera camera, string modelName,
        bool isMultiplePortDevice, bool isMultipleViewDevice, int videoSourceCount, string firmwareVersion, 
        string localAddressInOriginalSite, DeviceCapabilities deviceCapabilities,
        ProductType productType);
}
