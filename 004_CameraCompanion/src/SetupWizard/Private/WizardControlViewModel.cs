/*
 * Drives the setup wizard. It builds a fixed sequence of six pages, labels the Next button by the
 * current page's position, and on completion turns the collected configuration into a new site.
 * The storage, tilt orientation and finish pages get NavigateToNextPageAsync through their factory
 * functions, so they can move the wizard on by themselves. Completion saves first: it converts the
 * cameras and their NVR storage devices in parallel and then creates the site. Only after that
 * does it invoke the complete action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.AddCameras;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard.Finish;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.ReadyToInstall;
using CameraCompanion.SetupWizard.TiltOrientationSelection;
using CameraCompanion.Sites;
using CameraCompanion.Sites.CreateSite;
using Common.Help;

namespace CameraCompanion.SetupWizard.Private
{
    internal class WizardControlViewModel : WizardViewModelBase, IWizardControlViewModel
    {
        private readonly WizardExecuteActions executeActions;
        private readonly ICreateSiteService createSiteService;
        private readonly IAddableCameraConverter addableCameraConverter;
        private readonly INonCameraDeviceConverter nonCameraDeviceConverter;

        public WizardControlViewModel(
            WizardExecuteActions executeActions,
            ICreateSiteControlViewModel createSiteControl,
            IAddCamerasControlViewModel addCamerasControl,
            Func<Func<Task>, IStorageSetupControlViewModel> storageSetupControlProvider,
            Func<Func<Task>, ITiltOrientationControlViewModel> tiltOrientationControlViewModelProvider,
            IReadyToInstallControlViewModel readyToInstallControl,
            Func<Func<Task>, IFinishControlViewModel> finishControlProvider,
            ICommandManagerService commandManagerService,
            ICreateSiteService createSiteService,
            IAddableCameraConverter addableCameraConverter,
            INonCameraDeviceConverter nonCameraDeviceConverter)
            : base(executeActions.CancelWizardAction, commandManagerService)
        {
            this.executeActions = executeActions;
            this.createSiteService = createSiteService;
            this.addableCameraConverter = addableCameraConverter;
            this.nonCameraDeviceConverter = nonCameraDeviceConverter;

            // List order is page order. With six pages, ready-to-install is the next-to-last page
            // and finish is the last, which NextButtonText relies on.
            var wizardPages = new List<IWizardPage>
            {
                createSiteControl,
                addCamerasControl,
                storageSetupControlProvider(this.NavigateToNextPageAsync),
                tiltOrientationControlViewModelProvider(this.NavigateToNextPageAsync),
                readyToInstallControl,
                finishControlProvider(this.NavigateToNextPageAsync)
            };

            this.SetPages(wizardPages);
        }

        public HelpId HelpId => this.CurrentWizardPage.HelpId;

        public string NextButtonText
        {
            get
            {
                // The next-to-last check runs first, so ready-to-install shows Finish, the finish
                // page shows Close, and every earlier page shows Next.
                if (this.IsShowingNextToLastPage)
                {
                    return Resources.WizardControlViewModel_NextButtonText_Finish;
                }

                if (!this.IsShowingLastPage)
                {
                    return Resources.WizardControlViewModel_NextButtonText_Next;
                }

                return Resources.WizardControlViewModel_NextButtonText_Close;
            }
        }

        protected override async Task CompleteWizardAsync()
        {
            Log.Info("ControlEvent - Saving configuration");

            // If saving throws, the await rethrows the exception and CompleteWizardAction is not
            // reached.
            await this.SaveConfigurationAsync();
            this.executeActions.CompleteWizardAction();
        }

        private async Task SaveConfigurationAsync()
        {
            Log.Info("ControlEvent - Save configuration");

            // All conversions start at once and are awaited together; the resulting array keeps
            // the order of AddedCameras.
            var addCameraTasks = this.ConfigurationResult.AddedCameras
                .Select(c => this.addableCameraConverter.ConvertToAddableCameraAsync(c, c.Credentials)).ToList();

            var cameras = await Task.WhenAll(addCameraTasks);

            // Only storage information that carries an NVR yields a non-camera device, which is
            // named after the storage. OfType drops cameras whose StorageInformation is null.
            var addNvrAsNonCameraDevicesTasks = this.ConfigurationResult.AddedCameras
                .Select(c => c.StorageInformation)
                .OfType<IStorageInformationWithNvrDevice>()
                .Select(s => this.nonCameraDeviceConverter.ConvertToNonCameraDeviceAsync(s.NvrDevice, s.Name))
                .ToList();

            var nonCameraDevices = await Task.WhenAll(addNvrAsNonCameraDevicesTasks);

            // The site name is trimmed of surrounding whitespace; the password is passed as
            // entered.
            await this.createSiteService.CreateSiteAsync(this.ConfigurationResult.SiteName.Trim(), this.ConfigurationResult.Password, cameras, nonCameraDevices);
        }
    }
}
