using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.SetupWizard.ReadyToInstall;
using CameraCompanion.SetupWizard.TiltOrientationSelection;
using CameraCompanion.Sites.Access.Password;
using Common.Help;

namespace CameraCompanion.Configuration.Private.Cameras.Private.AddCameras
{
    /// <summary>
    /// The setup wizard's pages from adding cameras on, for the current site: finishing adds the
    /// installed cameras (and the recorders they store to) to the site.
    /// </summary>
    internal class AddCamerasWizardControlViewModel : WizardViewModelBase, IAddCamerasWizardControlViewModel
    {
        private readonly WizardExecuteActions executeActions;
        private readonly IAddableCameraConverter addableCameraConverter;
        private readonly INonCameraDeviceConverter nonCameraDeviceConverter;
        private readonly IAddDeviceToSiteService addDeviceToSiteService;
        private readonly IErrorMessageService errorMessageService;

        public AddCamerasWizardControlViewModel(
            WizardExecuteActions executeActions,
            IAddCamerasControlViewModel addCamerasControl,
            Func<Func<Task>, IStorageSetupControlViewModel> storageSetupControlProvider,
            Func<Func<Task>, ITiltOrientationControlViewModel> tiltOrientationControlViewModelProvider,
            IReadyToInstallControlViewModel readyToInstallControl,
            Func<Func<Task>, IFinishControlViewModel> finishControlProvider,
            ICommandManagerService commandManagerService,
            IAddableCameraConverter addableCameraConverter,
            INonCameraDeviceConverter nonCameraDeviceConverter,
            IAddDeviceToSiteService addDeviceToSiteService,
            IErrorMessageService errorMessageService,
            IPasswordService passwordService)
            : base(executeActions.CancelWizardAction, commandManagerService)
        {
            this.executeActions = executeActions;
            this.addableCameraConverter = addableCameraConverter;
            this.nonCameraDeviceConverter = nonCameraDeviceConverter;
            this.addDeviceToSiteService = addDeviceToSiteService;
            this.errorMessageService = errorMessageService;

            // The pages try the site password on the cameras found, as the setup wizard's pages try the one its first page asks for.
            ConfigurationResult.Password = passwordService.Password;
            ConfigurationResult.IsDefaultPasswordUsed = ConfigurationResult.Password == DefaultCredentials.DefaultAxisPassword;
            SetPages(new List<IWizardPage>
            {
                addCamerasControl,
                storageSetupControlProvider(NavigateToNextPageAsync),
                tiltOrientationControlViewModelProvider(NavigateToNextPageAsync),
                readyToInstallControl,
                finishControlProvider(NavigateToNextPageAsync)
            });
        }

        public string Title => Resources.CameraSettings_AddMoreCameras;

        public string ToolTip => Resources.CameraSettings_AddMoreCameras;

        public HelpId HelpId => HelpId.AddCamerasWizard;

        public string TrackName => "Add cameras wizard";

        public bool IsUnloaded { get; set; }

        public bool IsAnyCameraSuccessfullyAdded { get; private set; }

        public string NextButtonText => IsShowingNextToLastPage
            ? Resources.WizardControlViewModel_NextButtonText_Finish
            : IsShowingLastPage
                ? Resources.WizardControlViewModel_NextButtonText_Close
                : Resources.WizardControlViewModel_NextButtonText_Next;

        protected override async Task CompleteWizardAsync()
        {
            Log.Info("ControlEvent - Adding cameras to the site");
            if (IsUnloaded)
            {
                Log.Info("Wizard has already been closed, not adding cameras.");
                return;
            }

            try
            {
                var cameras = await Task.WhenAll(ConfigurationResult.AddedCameras
                    .Select(c => addableCameraConverter.ConvertToAddableCameraAsync(c, c.Credentials)));
                var nonCameraDevices = await Task.WhenAll(ConfigurationResult.AddedCameras
                    .Select(c => c.StorageInformation)
                    .OfType<IStorageInformationWithNvrDevice>()
                    .Select(s => nonCameraDeviceConverter.ConvertToNonCameraDeviceAsync(s.NvrDevice, s.Name)));

                await addDeviceToSiteService.AddDevicesAsync(cameras, nonCameraDevices, true);
                IsAnyCameraSuccessfullyAdded = cameras.Any();
            }
            catch (Exception e) when (e.IsNotFatal())
            {
                Log.Warn("Failed to add cameras to the site. {0}", e);
                errorMessageService.ShowErrorMessage(Resources.CameraSettings_AddMoreCameras, Resources.CameraSettings_UnableToAddCameras);
            }

            executeActions.CompleteWizardAction();
        }
    }
}
