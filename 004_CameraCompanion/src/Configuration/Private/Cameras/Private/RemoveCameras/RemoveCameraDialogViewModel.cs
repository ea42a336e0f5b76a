/*
 * Drives the dialog that confirms removing a camera, with options to stop and delete its
 * recordings. Deleting recordings from a network share first obtains credentials, either defaults
 * or ones the user types, and checks them against the NAS behind a progress dialog. The resulting
 * Status, together with the flags shouldSpecifyCredentials and hideWarningMessage, decides whether
 * the warning and login fields are shown. NotifyAllPropertiesChanged refreshes the derived
 * properties after each change. The removal then runs behind a second progress dialog, and its
 * known failures are shown as error messages.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.Validation;
using Axis.Vapix;
using CameraCompanion.Cameras;
using Common.Help;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.Caching.ForceCacheRefresh;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas;
using CameraCompanion.Devices.Storage.NetworkStorage.Wizard.Automatic;
using CameraCompanion.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal class RemoveCameraDialogViewModel : HelpEnabledDialogViewModelBase, IRemoveCameraDialogViewModel
    {
        private readonly IProgressService progressService;
        private readonly IRemoveCameraService removeCameraService;
        private readonly ICameraSettingsControlViewModel settingsViewModel;
        private readonly IViewService viewService;
        private readonly IErrorMessageService errorMessageService;
        private readonly RemovableCamera cameraToRemove;

        /// <summary>
        /// Turned on at the first UserName assignment. RegisterValidators reads it through the
        /// lambda in the constructor.
        /// </summary>
        private bool canValidateUserName;
        /// <summary>
        /// When true, the next OK uses the typed UserName and Password instead of default NAS
        /// credentials. Validation outcomes and every removal attempt set it.
        /// </summary>
        private bool shouldSpecifyCredentials;
        /// <summary>
        /// Starts true so no warning shows before the first NAS check.
        /// </summary>
        private bool hideWarningMessage = true;
        
        public RemoveCameraDialogViewModel(
            IHelpService helpService,
            IProgressService progressService,
            IRemoveCameraService removeCameraService,
            ICameraSettingsControlViewModel settingsViewModel,
            IViewService viewService,
            IErrorMessageService errorMessageService,
            RemovableCamera cameraToRemove)
            : base(HelpId.Help_NetworkStorage_RemoveCamera, helpService)
        {
            cameraToRemove.RequiresNotNull(nameof(cameraToRemove));

            this.progressService = progressService;
            this.removeCameraService = removeCameraService;
            this.settingsViewModel = settingsViewModel;
            this.viewService = viewService;
            this.errorMessageService = errorMessageService;
            this.cameraToRemove = cameraToRemove;
            
            this.Status = NasAutomaticConfigurationStatus.Ok;

            RegisterValidators(() => UserName,
                () => canValidateUserName,
                new IValidationRule[]
                {
                    new AutoNetworkStorageUserNameValidator()
                });
        }

        public string RemoveMessage => Properties.Resources.CameraSettings_RemoveCamera.FormatUI(cameraToRemove.Camera.Name);

        public string WarningText => this.Status == NasAutomaticConfigurationStatus.AuthenticationError
            ? Properties.Resources.NetworkShareAutoConfig_AuthenticationError
            : Properties.Resources.NetworkShareAutoConfig_CommunicationError;

        /// <summary>
        /// The warning stays collapsed while hideWarningMessage is true, or when Status is none of
        /// Ok, AuthenticationError and CommunicationError, such as Unknown.
        /// </summary>
        public Visibility WarningVisibility => hideWarningMessage ||
                                               (this.Status != NasAutomaticConfigurationStatus.AuthenticationError &&
                                                this.Status != NasAutomaticConfigurationStatus.CommunicationError &&
                                                this.Status != NasAutomaticConfigurationStatus.Ok)
            ? Visibility.Collapsed
            : Visibility.Visible;

        public bool IsStopRecordingsChecked
        {
            // Reads as checked whenever recordings are to be removed, so removal always implies
            // stopping recordings.
            get { return this.IsRemoveRecordingsChecked || this.Get<bool>(); }
            set { this.Set(value); }
        }

        public bool IsRemoveRecordingsChecked
        {
            get { return this.Get<bool>(); }
            set
            {
                // Unchecking clears the warning, except after a communication error, which stays
                // visible.
                if (!value && this.Status != NasAutomaticConfigurationStatus.CommunicationError)
                {
                    hideWarningMessage = true;
                }

                this.Set(value);
                // Several properties depend on this value, including IsStopRecordingsChecked,
                // IsStopRecordingsOptionEnabled, LoginVisibility and WarningVisibility, so all of
                // them are refreshed.
                this.NotifyAllPropertiesChanged();
            }
        }

        public bool IsStopRecordingsOptionAvailable
        {
            get
            {
                // Offered only for a reachable camera with active recordings and no external
                // recorded video provider.
                return this.cameraToRemove.HasActiveRecordings &&
                       this.IsCameraConfigurable &&
                       !this.cameraToRemove.HasExternalRecordedVideoProvider;
            }
        }

        public bool IsStopRecordingsOptionEnabled => !this.IsRemoveRecordingsChecked && this.IsCameraConfigurable;
        public bool IsRemoveRecordingsOptionAvailable => this.CanRemoveRecordings(this.cameraToRemove) && this.IsCameraConfigurable;

        public Visibility LoginVisibility
        {
            get
            {
                // Login fields appear only when recordings are to be removed and the last NAS
                // check failed authentication.
                if (!this.IsUserCredentialsNeeded())
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string UserName
        {
            get { return this.Get<string>(); }
            set
            {
                this.canValidateUserName = true;
                this.Set(value);
            }
        }

        public string Password
        {
            get { return this.Get<string>(); }
            set { this.Set(value); }
        }

        private NasAutomaticConfigurationStatus Status
        {
            get { return Get<NasAutomaticConfigurationStatus>(); }
            set
            {
                Set(value);
                // Status feeds WarningText, WarningVisibility, LoginVisibility and
                // CanRemoveRecordings, so every change refreshes all bindings.
                NotifyAllPropertiesChanged();
            }
        }

        private bool IsCameraConfigurable
        {
            get
            {
                // The camera is matched by serial number. If no matching view model or status view
                // model is found, it counts as not configurable.
                var cameraViewModel = this.settingsViewModel.Cameras.FirstOrDefault(x => x.Camera.SerialNumber == this.cameraToRemove.Camera.SerialNumber);
                if (cameraViewModel?.StatusViewModel == null)
                {
                    return false;
                }

                return (cameraViewModel.StatusViewModel.Status != ConfigurationStatus.NoContact &&
                        cameraViewModel.StatusViewModel.Status != ConfigurationStatus.InvalidCredentials);
            }
        }

        /// <summary>
        /// Returns false, without removing anything, when the NAS check fails or the user declines
        /// the confirmation. Otherwise it returns true once the removal task has finished, whatever
        /// its result, because failures are reported inside RemoveCameraAsync.
        /// </summary>
        protected override async Task<bool> OnOkAsync()
        {
            // The camera's own credentials are used as NAS credentials unless recordings on a
            // network share are being removed.
            NetworkCredential nasCredentials = this.cameraToRemove.Camera.Credentials;
            if (this.IsRemoveRecordingsChecked && !string.IsNullOrWhiteSpace(this.cameraToRemove.NetworkSharePath))
            {
                // Before credentials have been asked for, this hides the warning. After an
                // authentication failure it lets the warning show alongside the login fields.
                hideWarningMessage = !shouldSpecifyCredentials;
                var networkSharePath = this.cameraToRemove.NetworkSharePath;
                nasCredentials = await this.GetNetworkCredentialsAsync(networkSharePath, CancellationToken.None);
                if (!await this.ValidateNasCredentialsResultAsync(nasCredentials, networkSharePath, CancellationToken.None))
                {
                    return false;
                }
            }

            if (this.IsRemoveRecordingsChecked && this.ConfirmsRemoveRecordings() == false)
            {
                return false;
            }

            // IsStopRecordingsChecked is already true here whenever removal of recordings is
            // checked.
            var removeCameraOptions = new RemoveCameraOptions(
                this.IsStopRecordingsChecked,
                this.IsRemoveRecordingsChecked,
                nasCredentials);

            await this.progressService.ShowProgressDialogAsync(
                this.RemoveCameraAsync(removeCameraOptions, CancellationToken.None),
                Properties.Resources.RemoveCamera_RemovingCameraTitle,
                Properties.Resources.RemoveCamera_RemovingCamera);

            return true;
        }

        /// <summary>
        /// Typed credentials are used only after a failed check has set shouldSpecifyCredentials.
        /// Otherwise the service supplies defaults for the host that Convert.ToHost derives from
        /// the share path.
        /// </summary>
        private async Task<NetworkCredential> GetNetworkCredentialsAsync(string networkSharePath, CancellationToken ct)
        {
            if (shouldSpecifyCredentials)
            {
                return new NetworkCredential(UserName, Password);
            }
            return await removeCameraService.GetDefaultCredentialsAsync(Convert.ToHost(networkSharePath), ct);
        }

        private async Task<bool> ValidateNasCredentialsResultAsync(NetworkCredential credentials, string networkSharePath, CancellationToken ct)
        {
            var accessResult = await progressService.ShowProgressDialogAsync(
                removeCameraService.ValidateNasCredentialsAsync(credentials, networkSharePath, ct),
                Properties.Resources.RemoveCamera_LoggingIn, Properties.Resources.RemoveCamera_AccessingNas);

            switch (accessResult)
            {
                case NasCommunicationResult.Ok:
                    Status = NasAutomaticConfigurationStatus.Ok;
                    return true;
                
                case NasCommunicationResult.AuthenticationError:
                    Status = NasAutomaticConfigurationStatus.AuthenticationError;
                    shouldSpecifyCredentials = true;
                    return false;

                case NasCommunicationResult.ProtocolError:
                case NasCommunicationResult.CommunicationError:
                    // Status is set before IsRemoveRecordingsChecked is cleared, so the setter
                    // sees CommunicationError and leaves hideWarningMessage false.
                    // CanRemoveRecordings then also returns false, which withdraws the option.
                    Status = NasAutomaticConfigurationStatus.CommunicationError;
                    shouldSpecifyCredentials = false;
                    hideWarningMessage = false;
                    IsRemoveRecordingsChecked = false;
                    return false;

                case NasCommunicationResult.ObjectNotFoundError:
                default:
                    // Unknown collapses the warning. Because shouldSpecifyCredentials is set, the
                    // next attempt still uses the typed fields, although the login fields are
                    // visible only for AuthenticationError.
                    Status = NasAutomaticConfigurationStatus.Unknown;
                    shouldSpecifyCredentials = true;
                    return false;
            }
        }

        private Task<bool> RemoveCameraAsync(RemoveCameraOptions options, CancellationToken ct)
        {
            // WebException and DeviceDiskException produce the recordings-specific message.
            // NvrException and VapixException produce the general removal failure. A false result
            // from the service also shows the general failure.
            return Log.Context(async () =>
            {
                try
                {
                    var camera = cameraToRemove.Camera;
                    var result = await this.removeCameraService.RemoveCameraAsync(camera, options, ct);

                    if (!result)
                    {
                        Log.Warn($"Failed to remove the camera {camera} with the options {options}.");
                        ShowRemoveErrorMessageDialog();
                    }

                    return result;
                }
                catch (WebException e)
                {
                    Log.Warn("Failed to remove recordings because NAS could not be contacted. {0}", e);
                    this.errorMessageService.ShowErrorMessage(
                        Properties.Resources.RemoveCamera_RemovingCameraTitle,
                        Properties.Resources.RemoveCamera_RemoveCameraFailedToRemoveRecordings);

                    return false;
                }
                catch (Devices.Storage.NetworkStorage.Nvr.Exceptions.NvrException e)
                {
                    Log.Warn("Failed to remove recordings because NVR could not be contacted. {0}", e);
                    this.errorMessageService.ShowErrorMessage(
                        Properties.Resources.RemoveCamera_RemovingCameraTitle,
                        Properties.Resources.RemoveCamera_RemoveCameraFailed);

                    return false;
                }
                catch (DeviceDiskException e)
                {
                    Log.Warn("Failed to remove recordings because NAS could not be contacted. {0}", e);
                    this.errorMessageService.ShowErrorMessage(
                        Properties.Resources.RemoveCamera_RemovingCameraTitle,
                        Properties.Resources.RemoveCamera_RemoveCameraFailedToRemoveRecordings);

                    return false;
                }
                catch (VapixException e)
                {
                    Log.Warn("Failed to remove recordings because camera could not be contacted. {0}", e);
                    this.errorMessageService.ShowErrorMessage(
                        Properties.Resources.RemoveCamera_RemovingCameraTitle,
                        Properties.Resources.RemoveCamera_RemoveCameraFailed);
                    return false;
                }
                finally
                {
                    // Runs on success and on failure, so any later NAS check in this dialog asks
                    // for typed credentials.
                    this.shouldSpecifyCredentials = true;
                }
            });
        }

        private void ShowRemoveErrorMessageDialog()
        {
            this.errorMessageService.ShowErrorMessage(
                Properties.Resources.RemoveCamera_RemovingCameraTitle,
                Properties.Resources.RemoveCamera_RemoveCameraFailed);
        }

        private bool CanRemoveRecordings(RemovableCamera camera)
        {
            var cameraViewModel = settingsViewModel.Cameras.FirstOrDefault(c => c.Camera.SerialNumber == camera.Camera.SerialNumber);
            if (cameraViewModel != null)
            {
                // Devices with multiple views or ports never get the remove-recordings option. A
                // camera without a view model skips this check.
                if (cameraViewModel.IsMultipleViewDevice || cameraViewModel.IsMultiplePortDevice)
                {
                    return false;
                }
            }

            if (!camera.IsStoringToAutoConfigurableNas)
            {
                return false;
            }

            if (Status == NasAutomaticConfigurationStatus.CommunicationError)
            {
                return false;
            }

            var camerasConnectedToCurrentNas = this.GetCamerasWithSpecifiedNas(camera.NetworkSharePath);
            // Requires exactly one camera with this serial among those using the same share path.
            // For example, cameras A and B on one share give [A, B], and A counts 1, so the result
            // is true. A camera not found in that list counts 0, and the result is false.
            return camerasConnectedToCurrentNas.Count(c => c.SerialNumber == camera.Camera.SerialNumber) == 1;
        }

        private bool IsUserCredentialsNeeded() => IsRemoveRecordingsChecked &&
                                                       Status == NasAutomaticConfigurationStatus.AuthenticationError;

        private bool ConfirmsRemoveRecordings()
        {
            // No is the default button, so confirming requires an explicit Yes.
            var result = viewService.ShowMessageBox(
                this,
                Properties.Resources.RemoveCamera_OtherCamerasWhenRemovingWarning.FormatUI(),
                Properties.Resources.RemoveCamera_RemoveRecordings,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No);

            return result == MessageBoxResult.Yes;
        }

        private IEnumerable<Camera> GetCamerasWithSpecifiedNas(string networkSharePath)
        {
            // Share paths are compared with exact string equality. ToList materializes the result,
            // so the Count in CanRemoveRecordings enumerates a fixed list.
            return this.settingsViewModel.Cameras
                .Where(viewModel => viewModel.StorageSettingsViewModel.NetworkSharePath == networkSharePath)
                .Select(viewModel => viewModel.Camera)
                .ToList();
        }
    }
}
