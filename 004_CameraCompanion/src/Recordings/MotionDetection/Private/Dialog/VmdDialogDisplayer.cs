/*
 * Opens the motion detection configuration dialog that fits a camera's current setup. It first
 * asks the camera for its video motion recording type while a progress dialog is shown over the
 * host view model. It then picks a dialog from that type, and for the universal type it also
 * consults the cached device capabilities. A VapixException or CameraRemovedException raised while
 * fetching the type, reading capabilities or showing the dialog is logged as a warning and not
 * rethrown, so the caller sees no error for those cases.
 */
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using Axis.Vapix;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    internal class VmdDialogDisplayer : IVmdDialogDisplayer
    {
        private readonly IVmdDialogDisplayerService vmdDialogDisplayerService;
        private readonly IMotionRecordingTypeService motionRecordingTypeService;
        private readonly IProgressService progressService;
        private readonly IDeviceCapabilitiesCache deviceCapabilitiesCache;

        public VmdDialogDisplayer(IVmdDialogDisplayerService vmdDialogDisplayerService, IMotionRecordingTypeService motionRecordingTypeService, IProgressService progressService, IDeviceCapabilitiesCache deviceCapabilitiesCache)
        {
            this.vmdDialogDisplayerService = vmdDialogDisplayerService;
            this.motionRecordingTypeService = motionRecordingTypeService;
            this.progressService = progressService;
            this.deviceCapabilitiesCache = deviceCapabilitiesCache;
        }

        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            try
            {
                // The task is started here and handed to the progress service, which awaits it
                // behind the dialog. With CancellationToken.None the lookup cannot be cancelled
                // from this method.
                var task = motionRecordingTypeService.GetVideoMotionRecordingTypeAsync(camera, System.Threading.CancellationToken.None);
                var motionRecordingType = await progressService.ShowProgressDialogAsync(hostViewModel, task,
                    Resources.MotionProfileDialog_Title,
                    Resources.RetrievingConfiguration,
                    Resources.CouldNotGetCameraConfiguration);
                // Reached only if the progress dialog returns a type. Any exception it raises for
                // a failed lookup skips this call; only the two exception types below are caught.
                await DisplayVmdConfigurationAsync(camera, hostViewModel, motionRecordingType);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, ex);
            }
            catch (CameraRemovedException ex)
            {
                Log.Warn("Failed to get current motion recording type from camera {0}, {1}", camera, ex);
            }
        }

        private async Task DisplayVmdConfigurationAsync(Camera camera, IViewModelBase hostViewModel, RecordingType recordingType)
        {
            // Capabilities are looked up by serial number before the switch, even though only the
            // VmdUniversal branch reads them. A failure here therefore prevents every dialog from
            // opening.
            var deviceCapabilities = await deviceCapabilitiesCache.GetDeviceCapabilitiesAsync(camera.SerialNumber);

            // A recording type not listed below matches no case, and the method returns without
            // showing any dialog.
            switch (recordingType)
            {
                // VideoMotion and PirMotion share the first-generation dialog.
                case RecordingType.VideoMotion:
                case RecordingType.PirMotion:
                    await vmdDialogDisplayerService.DisplayVmdConfigurationDialogAsync(camera, hostViewModel);
                    break;
                case RecordingType.Vmd2:
                    await vmdDialogDisplayerService.DisplayVmd2ConfigurationDialogAsync(camera, hostViewModel);
                    break;
                case RecordingType.Vmd3:
                    await vmdDialogDisplayerService.DisplayVmd3ConfigurationDialogAsync(camera, hostViewModel);
                    break;
                case RecordingType.Vmd4:
                    await vmdDialogDisplayerService.DisplayVmd4ConfigurationDialogAsync(camera, hostViewModel);
                    break;
                case RecordingType.VmdUniversal:
                    // Checked in fixed order of preference: Lite, then Vmd4, then Vmd3, then
                    // general application support (Vmd2 dialog), and finally the first-generation
                    // dialog. For example, a device reporting both Vmd4 and Vmd3 support gets the
                    // Vmd4 dialog.
                    if (deviceCapabilities.HasVmdLiteSupport)
                    {
                        await vmdDialogDisplayerService.DisplayVmdLiteConfigurationDialogAsync(camera, hostViewModel);
                    }
                    else if (deviceCapabilities.HasVmd4Support)
                    {
                        await vmdDialogDisplayerService.DisplayVmd4ConfigurationDialogAsync(camera, hostViewModel);
                    }
                    else if (deviceCapabilities.HasVmd3Support)
                    {
                        await vmdDialogDisplayerService.DisplayVmd3ConfigurationDialogAsync(camera, hostViewModel);
                    }
                    else if (deviceCapabilities.HasApplicationSupport)
                    {
                        await vmdDialogDisplayerService.DisplayVmd2ConfigurationDialogAsync(camera, hostViewModel);
                    }
                    else
                    {
                        await vmdDialogDisplayerService.DisplayVmdConfigurationDialogAsync(camera, hostViewModel);
                    }
                    break;
            }
        }
    }
}
