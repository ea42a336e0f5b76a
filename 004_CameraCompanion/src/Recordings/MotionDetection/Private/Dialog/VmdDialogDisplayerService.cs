/*
 * Shows the motion detection configuration dialogs for a camera. There is one public entry point
 * for each variant: VMD 1, 2, 3, 4 and Lite. Each entry point reads the current configuration
 * while a progress dialog is shown, then opens a modal VmdDialog on a view model built by the
 * injected factory. Only when that dialog returns true does it write the edited configuration
 * back, under a second progress dialog. If the read throws a VapixException, the user sees an
 * error message and nothing opens; a failed write is only logged. The class keeps no per-call
 * state, and every service call gets an uncancellable token.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
using CameraCompanion.Recordings.MotionDetection.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Vmd4;
using CameraCompanion.Recordings.MotionDetection.VmdLite;
using Properties=CameraCompanion.Properties;

namespace CameraCompanion.Recordings.MotionDetection.Private.Dialog
{
    /// <summary>
    /// Stateless apart from its injected services, so a single instance can serve dialogs for any
    /// number of cameras.
    /// </summary>
    internal class VmdDialogDisplayerService : IVmdDialogDisplayerService
    {
        private readonly Axis.UI.Mvvm.IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IVmd2ConfigurationService vmd2ConfigurationService;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;
        private readonly IVmd4ConfigurationService vmd4ConfigurationService;
        private readonly IVmdLiteConfigurationService vmdLiteConfigurationService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly IErrorMessageService errorMessageService;
        private readonly IVmdApplicationService vmdApplicationService;

        /// <summary>
        /// Builds a new dialog view model from the camera and its fetched configuration. After the
        /// dialog closes, the same instance's VmdConfiguration holds the edited values that are
        /// written back.
        /// </summary>
        private readonly Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider;

        /// <summary>
        /// Passed to every service call, so nothing started here can be cancelled. The progress
        /// dialogs receive only the task, not a token.
        /// </summary>
        private readonly CancellationToken noCt = CancellationToken.None;

        public VmdDialogDisplayerService(
            Axis.UI.Mvvm.IViewService viewService,
            IProgressService progressService,
            IMotionDetectionService motionDetectionService,
            IVmd2ConfigurationService vmd2ConfigurationService,
            IVmd3ConfigurationService vmd3ConfigurationService,
            IVmd4ConfigurationService vmd4ConfigurationService,
            IVmdLiteConfigurationService vmdLiteConfigurationService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            IErrorMessageService errorMessageService,
            IVmdApplicationService vmdApplicationService,
            Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider)
        {
            this.viewService = viewService;
            this.progressService = progressService;
            this.motionDetectionService = motionDetectionService;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.vmd4ConfigurationService = vmd4ConfigurationService;
            this.vmdLiteConfigurationService = vmdLiteConfigurationService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.vmdDialogViewModelProvider = vmdDialogViewModelProvider;
            this.vmdApplicationService = vmdApplicationService;
            this.errorMessageService = errorMessageService;
        }

        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            // Both arguments are required: the camera identifies what to configure, and the host
            // view model owns the progress, error and configuration dialogs.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(hostViewModel);
            Log.Info("ControlEvent - Display configuration dialog for regular video motion detection.");

            Vmd1Configuration configuration;
            try
            {
                // The read is started before the progress dialog is shown, and the dialog only
                // observes its task. Only VapixException is handled here; any other exception
                // reaches the caller.
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, motionDetectionService.GetVmdConfigurationAsync(camera, noCt));
            }
            catch (VapixException ex)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get motion detection configuration from camera {0}, {1}", camera, ex);
                return;
            }

            Log.Info("Opening video motion configuration dialog.");
            var vmdViewModel = vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, configuration));
            // ShowDialog returns a nullable bool. Both null and false count as cancellation, so
            // the camera is left untouched.
            bool? vmdSettingsChanged = viewService.ShowDialog<VmdDialog>(hostViewModel, vmdViewModel);
            if (vmdSettingsChanged.HasValue && vmdSettingsChanged.Value)
            {
                // This cast relies on the view model keeping the configuration type it was built
                // with, here Vmd1Configuration. Any other type would throw InvalidCastException.
                await SetVmdConfigurationAsync((Vmd1Configuration)vmdViewModel.VmdConfiguration, camera, hostViewModel);
            }
        }

        public async Task DisplayVmd2ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(hostViewModel);
            Log.Info("ControlEvent - Display configuration dialog for VMD 2");

            Vmd2Configuration configuration;
            try
            {
                // The VMD 2 service works on camera.Device rather than on the Camera wrapper, for
                // both the read and the write.
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, vmd2ConfigurationService.GetConfigurationAsync(camera.Device, noCt));
            }
            catch (VapixException ex)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD 2 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            var vmdViewModel = vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, configuration));
            bool? vmdSettingsChanged = viewService.ShowDialog<VmdDialog>(hostViewModel, vmdViewModel);
            if (vmdSettingsChanged.HasValue && vmdSettingsChanged.Value)
            {
                await SetVmd2ConfigurationAsync((Vmd2Configuration)vmdViewModel.VmdConfiguration, camera.Device, hostViewModel);
            }
        }

        public async Task DisplayVmd3ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(hostViewModel);
            Log.Info("ControlEvent - Display configuration dialog for VMD 3");

            Vmd3Data vmd3Data;
            try
            {
                // The VMD 3 read returns Vmd3Data rather than a bare configuration. That way the
                // VapixCamera produced during the read is kept for the write, which needs it to
                // choose a video source.
                vmd3Data = await ShowRetrieveProgressDialogAsync(hostViewModel, GetVmd3ConfigurationAsync(camera));
            }
            catch (VapixException ex)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD 3 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            var vmdViewModel = vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, vmd3Data.Configuration));
            bool? vmdSettingsChanged = viewService.ShowDialog<VmdDialog>(hostViewModel, vmdViewModel);
            if (vmdSettingsChanged.HasValue && vmdSettingsChanged.Value)
            {
                // Writes to the converted VapixCamera from the read rather than to the original
                // camera. This means the camera is not converted a second time.
                await SetVmd3ConfigurationAsync((Vmd3Configuration)vmdViewModel.VmdConfiguration, vmd3Data.Camera, hostViewModel);
            }
        }

        public async Task DisplayVmd4ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(hostViewModel);
            Log.Info("ControlEvent - Display configuration dialog for VMD 4");

            Vmd4Configuration configuration;
            try
            {
                // Retrieval may install and start the VMD 4 application before reading. All of it
                // runs under the one "retrieving configuration" progress dialog.
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, RetrieveConfigurationAsync(camera));
            }
            catch (VapixException ex)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD 4 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            // The VMD 4 service can return null without throwing. That case gets the same error
            // message as an exception, but without exception details in the log.
            if (configuration == null)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD 4 configuration from camera {0}", camera);
                return;
            }

            var vmdViewModel = vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, configuration));
            bool? vmdSettingsChanged = viewService.ShowDialog<VmdDialog>(hostViewModel, vmdViewModel);
            if (vmdSettingsChanged.HasValue && vmdSettingsChanged.Value)
            {
                // Unlike the other variants, VMD 4 is written back through AddConfigurationAsync
                // rather than a set or update call.
                await SetVmd4ConfigurationAsync((Vmd4Configuration)vmdViewModel.VmdConfiguration, camera, hostViewModel);
            }
        }

        public async Task DisplayVmdLiteConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(hostViewModel);
            Log.Info("ControlEvent - Display configuration dialog for VMD Lite");

            VmdLiteConfiguration configuration;
            try
            {
                configuration = await ShowRetrieveProgressDialogAsync(hostViewModel, vmdLiteConfigurationService.GetConfigurationAsync(camera, noCt));
            }
            catch (VapixException ex)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD Lite configuration from camera {0}, {1}", camera, ex);
                return;
            }

            // As with VMD 4, a null configuration from the Lite service counts as a failed read,
            // and the dialog is not opened.
            if (configuration == null)
            {
                errorMessageService.ShowErrorMessage(Properties.Resources.DisplayConfiguration_ErrorCaption, Properties.Resources.CouldNotGetCameraConfiguration);
                Log.Warn("Failed to get VMD Lite configuration from camera {0}", camera);
                return;
            }

            var vmdViewModel = vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, configuration));
            bool? vmdSettingsChanged = viewService.ShowDialog<VmdDialog>(hostViewModel, vmdViewModel);
            if (vmdSettingsChanged.HasValue && vmdSettingsChanged.Value)
            {
                await SetVmdLiteConfigurationAsync((VmdLiteConfiguration)vmdViewModel.VmdConfiguration, camera, hostViewModel);
            }
        }

        /// <summary>
        /// Makes sure the VMD 4 application is running on the device before its configuration is
        /// read. Any exception from the status check, the install or the read surfaces to the
        /// caller's catch.
        /// </summary>
        private async Task<Vmd4Configuration> RetrieveConfigurationAsync(Camera camera)
        {
            var status = await vmdApplicationService.CheckStatusAsync(camera.Device, RecordingType.Vmd4, noCt);
            // Any status other than Running, whatever the reason, leads to install-and-start. A
            // device whose application is already running skips this step.
            if (status != Axis.Vapix.Applications.ApplicationStatus.Running)
            {
                await vmdApplicationService.InstallAndStartAsync(camera.Device, RecordingType.Vmd4, noCt);
            }
            // The read happens only after any install has finished, so it never queries an
            // application that has not been started.
            return await vmd4ConfigurationService.GetConfigurationAsync(camera, noCt);
        }

        /// <summary>
        /// Converts the camera to its VAPIX form first, because the read depends on the device's
        /// port and view layout.
        /// </summary>
        private async Task<Vmd3Data> GetVmd3ConfigurationAsync(Camera camera)
        {
            var vapixCamera = await toVapixDeviceConverter.ToVapixCameraAsync(camera);
            // The multiple-port-but-not-multiple-view flag tells the service how to address a
            // camera that has several ports sharing one view.
            var configuration = await vmd3ConfigurationService.GetConfigurationAsync(camera, vapixCamera.IsMultiplePortButNotMultipleView, noCt);
            return new Vmd3Data(vapixCamera, configuration);
        }

        /// <summary>
        /// Starts the write, then waits for it under the update progress dialog. A VapixException
        /// from the write is logged and swallowed, so the caller always finishes normally after a
        /// failed save.
        /// </summary>
        private async Task SetVmdConfigurationAsync(Vmd1Configuration vmd1Configuration, Camera camera, IViewModelBase hostViewModel)
        {
            // The write starts here, before the progress dialog exists; the dialog only observes
            // the running task.
            var task = motionDetectionService.SetVmdConfigurationAsync(camera, vmd1Configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                // No error message box is shown from here. Failure text reaches the user only
                // through the message passed to the update progress dialog.
                Log.Warn("Failed to update video motion configuration on camera {0}, {1}", camera, ex);
            }
        }

        private async Task SetVmd2ConfigurationAsync(Vmd2Configuration configuration, Device device, IViewModelBase hostViewModel)
        {
            // Like the read, the write targets the Device rather than the Camera.
            var task = vmd2ConfigurationService.UpdateConfigurationAsync(device, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD 2 configuration on camera {0}, {1}", device, ex);
            }
        }

        private async Task SetVmd3ConfigurationAsync(Vmd3Configuration configuration, VapixCamera camera, IViewModelBase hostViewModel)
        {
            // A camera-specific source index is used only when the device has both multiple ports
            // and multiple views. For example, a multi-port, multi-view camera with
            // VideoSourceIndex 2 writes to source 2, while a multi-port camera with a single view,
            // or a single-port camera, writes to source 0.
            int source = camera.IsMultiplePortDevice && camera.IsMultipleViewDevice ? camera.VideoSourceIndex : 0;
            var task = vmd3ConfigurationService.UpdateConfigurationAsync(camera.Device, source, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD 3 configuration on camera {0}, {1}", camera, ex);
            }
        }

        private async Task SetVmd4ConfigurationAsync(Vmd4Configuration configuration, Camera camera, IViewModelBase hostViewModel)
        {
            // The write uses AddConfigurationAsync, matching the call noted in the VMD 4 entry
            // point; the other variants use set or update calls.
            var task = vmd4ConfigurationService.AddConfigurationAsync(camera, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD 4 configuration on camera {0}, {1}", camera, ex);
            }
        }

        private async Task SetVmdLiteConfigurationAsync(VmdLiteConfiguration configuration, Camera camera, IViewModelBase hostViewModel)
        {
            // The Lite configuration is written for the whole Camera, the same object it was read
            // from.
            var task = vmdLiteConfigurationService.SetConfigurationAsync(camera, configuration, noCt);
            try
            {
                await ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to update VMD Lite configuration on camera {0}, {1}", camera, ex);
            }
        }

        /// <summary>
        /// Generic so that every variant's typed read can share one wrapper. The returned task
        /// yields the retrieved value, or faults as the progress service decides.
        /// </summary>
        private Task<T> ShowRetrieveProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> retrieveTask)
        {
            // Gives the progress dialog the motion profile title and the "retrieving
            // configuration" text. No failure message is passed, because the callers show their
            // own error dialog.
            return this.progressService.ShowProgressDialogAsync(hostViewModel, retrieveTask, Properties.Resources.MotionProfileDialog_Title, Properties.Resources.RetrievingConfiguration);
        }

        private Task ShowUpdateProgressDialogAsync(IViewModelBase hostViewModel, Task updateTask)
        {
            // Unlike the retrieve wrapper, this also passes the could-not-update text. The
            // progress service therefore holds the only failure wording for writes, since the Set
            // methods just log.
            return this.progressService.ShowProgressDialogAsync(hostViewModel, updateTask, Properties.Resources.MotionProfileDialog_Title, Properties.Resources.UpdatingCameraConfiguration, Properties.Resources.CouldNotUpdateCameraConfiguration);
        }
    }
}
