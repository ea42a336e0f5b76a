/*
 * Reads a camera's motion detection configuration, shows it in a dialog, and writes it back when
 * the user confirms. There are three variants: regular (Vmd1Configuration through the motion
 * detection service), VMD 2 (through a VapixDevice) and VMD 3 (through a VapixCamera). Each
 * variant follows the same sequence: start the read, await it behind a retrieve progress dialog,
 * build the dialog view model from the result, and show VmdDialog modally. After a confirmed
 * dialog, the edited configuration is cast back to its concrete type and sent behind an update
 * progress dialog. A VapixException during a read or write is logged as a warning and ends the
 * operation.
 */
namespace CameraCompanion.Recordings.MotionDetection.Private
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.Vapix;

    using CameraCompanion.Cameras;
    using CameraCompanion.Common.UI.Progress;
    using CameraCompanion.Properties;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
    using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
    using CameraCompanion.Recordings.MotionDetection.Vmd1;
    using CameraCompanion.Recordings.MotionDetection.Vmd3;

    internal class VmdDialogDisplayerService
        : IVmdDialogDisplayerService
    {
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IMotionDetectionService motionDetectionService;
        private readonly IVmd2ConfigurationService vmd2ConfigurationService;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;
        private readonly Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider;

        /// <summary>
        /// Shared token passed to every camera read and write. None of those operations can be
        /// cancelled through it.
        /// </summary>
        private readonly CancellationToken noCt = CancellationToken.None;

        public VmdDialogDisplayerService(
            IViewService viewService,
            IProgressService progressService,
            IMotionDetectionService motionDetectionService,
            IVmd2ConfigurationService vmd2ConfigurationService,
            IVmd3ConfigurationService vmd3ConfigurationService,
            IToVapixDeviceConverter toVapixDeviceConverter,
            Func<VmdDialogViewModelParameters, IVmdDialogViewModel> vmdDialogViewModelProvider)
        {
            this.viewService = viewService;
            this.progressService = progressService;
            this.motionDetectionService = motionDetectionService;
            this.vmd2ConfigurationService = vmd2ConfigurationService;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
            this.vmdDialogViewModelProvider = vmdDialogViewModelProvider;
        }

        /// <summary>
        /// If the read fails with a VapixException, no dialog opens. If the user cancels, nothing
        /// is written back.
        /// </summary>
        public async Task DisplayVmdConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            Log.Info("ControlEvent - Display configuration dialog for regular video motion detection.");

            var task = this.motionDetectionService.GetVmdConfigurationAsync(camera, this.noCt);
            Vmd1Configuration vmdConfiguration;
            try
            {
                vmdConfiguration = await this.ShowRetrieveProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to get motion detection configuration from camera {0}, {1}", camera, exception);
                return;
            }

            Log.Info("Opening video motion configuration dialog.");
            var viewModel = this.vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, vmdConfiguration));
            // ShowDialog returns a nullable bool. Only true counts as a confirmation; false and
            // null both leave the camera unchanged.
            var isDialogConfirmed = this.viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel);

            if (isDialogConfirmed == true)
            {
                // The cast requires the view model to return a Vmd1Configuration. Any other type
                // throws InvalidCastException instead of being logged.
                await this.SetVmdConfigurationAsync((Vmd1Configuration)viewModel.VmdConfiguration, camera, hostViewModel);
            }
        }

        public async Task DisplayVmd2ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            Log.Info("ControlEvent - Display configuration dialog for VMD 2");

            // Conversion happens outside the try, so its exceptions propagate to the caller. The
            // same device object is reused for both the read and the write.
            var device = await this.toVapixDeviceConverter.ToVapixDeviceAsync(camera);

            var task = this.vmd2ConfigurationService.GetConfigurationAsync(device, this.noCt);
            Vmd2Configuration vmd2Configuration;
            try
            {
                vmd2Configuration = await this.ShowRetrieveProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to get VMD 2 configuration from camera {0}, {1}", camera, exception);
                return;
            }

            var viewModel = this.vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, vmd2Configuration));
            var isDialogConfirmed = this.viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel);

            if (isDialogConfirmed == true)
            {
                // The write targets the device obtained before the dialog, not a freshly converted
                // one.
                await this.SetVmd2ConfigurationAsync((Vmd2Configuration)viewModel.VmdConfiguration, device, hostViewModel);
            }
        }

        public async Task DisplayVmd3ConfigurationDialogAsync(Camera camera, IViewModelBase hostViewModel)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));

            Log.Info("ControlEvent - Display configuration dialog for VMD 3");

            // Conversion and read run as one task, so the progress dialog covers both. A
            // VapixException from either one is caught below.
            var task = this.GetVmd3ConfigurationAsync(camera);
            Vmd3Data vmd3Data;
            try
            {
                vmd3Data = await this.ShowRetrieveProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to get VMD 3 configuration from camera {0}, {1}", camera, ex);
                return;
            }

            // Only the configuration goes into the dialog. The VapixCamera is kept in vmd3Data for
            // the write.
            var viewModel = this.vmdDialogViewModelProvider(new VmdDialogViewModelParameters(camera, vmd3Data.Configuration));

            var isDialogConfirmed = this.viewService.ShowDialog<VmdDialog>(hostViewModel, viewModel);

            if (isDialogConfirmed == true)
            {
                // Writes through the VapixCamera that was resolved at read time, so no second
                // conversion is needed.
                await this.SetVmd3ConfigurationAsync((Vmd3Configuration)viewModel.VmdConfiguration, vmd3Data.Camera, hostViewModel);
            }
        }

        /// <summary>
        /// Bundles the converted camera with its configuration. This lets the VMD 3 update reuse
        /// the exact camera object it read from.
        /// </summary>
        private async Task<Vmd3Data> GetVmd3ConfigurationAsync(Camera camera)
        {
            var vapixCamera = await this.toVapixDeviceConverter.ToVapixCameraAsync(camera);
            var configuration = await this.vmd3ConfigurationService.GetConfigurationAsync(vapixCamera, this.noCt);
            return new Vmd3Data(vapixCamera, configuration);
        }

        /// <summary>
        /// The three setters share one pattern. The write is started, then awaited behind the
        /// update progress dialog. A VapixException is logged and not rethrown, so the caller
        /// cannot tell whether the write succeeded.
        /// </summary>
        private async Task SetVmdConfigurationAsync(Vmd1Configuration vmd1Configuration, Camera camera, IViewModelBase hostViewModel)
        {
            var task = this.motionDetectionService.SetVmdConfigurationAsync(camera, vmd1Configuration, this.noCt);

            try
            {
                await this.ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to update video motion configuration on camera {0}, {1}", camera, exception);
            }
        }

        private async Task SetVmd2ConfigurationAsync(Vmd2Configuration configuration, VapixDevice device, IViewModelBase hostViewModel)
        {
            var task = this.vmd2ConfigurationService.UpdateConfigurationAsync(device, configuration, this.noCt);

            try
            {
                await this.ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to update VMD 2 configuration on camera {0}, {1}", device, exception);
            }
        }

        private async Task SetVmd3ConfigurationAsync(Vmd3Configuration configuration, VapixCamera camera, IViewModelBase hostViewModel)
        {
            var task = this.vmd3ConfigurationService.UpdateConfigurationAsync(camera, configuration, this.noCt);

            try
            {
                await this.ShowUpdateProgressDialogAsync(hostViewModel, task);
            }
            catch (VapixException exception)
            {
                Log.Warn("Failed to update VMD 3 configuration on camera {0}, {1}", camera, exception);
            }
        }

        /// <summary>
        /// Shared by all three read paths: same title, a retrieving message and a could-not-get
        /// error text. The generic T passes the awaited result through unchanged.
        /// </summary>
        private Task<T> ShowRetrieveProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> retrieveTask)
        {
            return this.progressService.ShowProgressDialogAsync(
                                            hostViewModel,
                                            retrieveTask,
                                            Resources.MotionProfileDialog_Title,
                                            Resources.RetrievingConfiguration,
                                            Resources.CouldNotGetCameraConfiguration);
        }

        /// <summary>
        /// Counterpart of the retrieve helper for writes. It uses the same title but the updating
        /// and could-not-update texts.
        /// </summary>
        private Task ShowUpdateProgressDialogAsync(IViewModelBase hostViewModel, Task updateTask)
        {
            return this.progressService.ShowProgressDialogAsync(
                                       hostViewModel,
                                       updateTask,
                                       Resources.MotionProfileDialog_Title,
                                       Resources.UpdatingCameraConfiguration,
                                       Resources.CouldNotUpdateCameraConfiguration);
        }
    }
}
