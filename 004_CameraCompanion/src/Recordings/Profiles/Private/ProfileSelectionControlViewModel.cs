using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage.Disks;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Recordings.Profiles.Private
{
    /// <summary>
    /// View model responsible for profile selection.
    /// </summary>
    /// <seealso cref="IProfileSelectionControlViewModel"/>
    internal class ProfileSelectionControlViewModel : ViewModelBase, IProfileSelectionControlViewModel
    {
        private readonly Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider;
        private readonly IViewService viewService;
        private readonly IVideoSettingsDialogService videoSettingsDialogService;
        private readonly IProgressService progressService;
        private readonly IStreamProfileHelper streamProfileHelper;
        private readonly Camera camera;
        private readonly StreamProfile selectedStreamProfile;

        /// <summary>
        /// Creates a new <see cref="ProfileSelectionControlViewModel"/> instance.
        /// </summary>
        /// <param name="parameters">The parameters to use when creating the control.</param>
        /// <param name="provider">Creates the video settings dialog.</param>
        /// <param name="viewService">Show dialogs.</param>
        /// <param name="videoSettingsDialogService">Provides video settings dialog parameters.</param>
        /// <param name="progressService">Creates progress dialogs.</param>
        /// <param name="streamProfileHelper">Creates stream profile infos.</param>
        public ProfileSelectionControlViewModel(ProfileSelectionControlParameters parameters, Func<VideoSettingsDialogParameters, IVideoSettingsDialogViewModel> provider, IViewService viewService, IVideoSettingsDialogService videoSettingsDialogService, IProgressService progressService, IStreamProfileHelper streamProfileHelper)
        {
            this.provider = provider;
            this.viewService = viewService;
            this.videoSettingsDialogService = videoSettingsDialogService;
            this.progressService = progressService;
            this.streamProfileHelper = streamProfileHelper;
            this.camera = parameters.Camera;
            selectedStreamProfile = parameters.SelectedStreamProfile;

            OpenVideoQualitySettingsDialogCommand = new RelayCommandAsync(OpenVideoSettingsDialogAsync);
        }

        /// <summary>
        /// Command used to open the video quality settings dialog.
        /// </summary>
        public RelayCommandAsync OpenVideoQualitySettingsDialogCommand
        {
            get;
        }

        /// <summary>
        /// Gets the High Stream profile.
        /// </summary>
        public StreamProfileInfo HighStreamProfile 
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Low Stream profile.
        /// </summary>
        public StreamProfileInfo LowStreamProfile 
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets if the High Stream Profile is selected. If set to false, Low stream profile is selected.
        /// </summary>
        public bool IsHighProfileSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);
                // Setting the flag also swaps the selected profile, which refreshes all bindings;
                // before loading, both profiles are null.
                SelectedStreamProfile = value ? HighStreamProfile : LowStreamProfile;
            }
        }

        /// <summary>
        /// Gets or sets if the Low Stream Profile is selected. If set to false, High stream profile is selected.
        /// </summary>
        public bool IsLowProfileSelected
        {
            get => !IsHighProfileSelected;
            set
            {
                // The high flag is the single stored source of truth; the low flag is always its
                // inverse.
                IsHighProfileSelected = !value;
                Set(value);
            }
        }

        /// <summary>
        /// Gets the selected stream profile.
        /// </summary>
        public StreamProfileInfo SelectedStreamProfile
        {
            get => Get<StreamProfileInfo>();
            private set
            {
                Set(value);
                // Raising change for every property refreshes FrameRate and Resolution, which
                // derive from the selection.
                NotifyAllPropertiesChanged(); // We need to update both properties FrameRate and Resolution, in the xaml file
            }
        }

        /// <summary>
        /// Gets the stream profile frame rate.
        /// </summary>
        public string FrameRate
        {
            get
            {
                // Null before OnLoadedAsync has created the profiles, so the bound text is empty
                // until then.
                if (SelectedStreamProfile is object)
                {
                    return SelectedStreamProfile.FrameRate;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the stream profile resolution.
        /// </summary>
        public string Resolution
        {
            get
            {
                if (SelectedStreamProfile is object)
                {
                    return SelectedStreamProfile.Resolution;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the video settings dialog view model. Will return null if the dialog has not been opened.
        /// </summary>
        public IVideoSettingsDialogViewModel VideoSettingsDialogViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Handles the OnLoaded event, by creating the high and low stream profiles
        /// and selecting the one matching the current profile.
        /// </summary>
        /// <returns>The task.</returns>
        public override async Task OnLoadedAsync()
        {
            await base.OnLoadedAsync().ConfigureAwait(true);
            await CreateProfilesAsync().ConfigureAwait(true);
            // Matching works by name containment: the high profile counts as selected when its
            // name occurs in the current profile name, otherwise low is selected.
            IsHighProfileSelected = this.selectedStreamProfile.Name.Contains(this.HighStreamProfile.Profile.Name);
        }
        
        private async Task OpenVideoSettingsDialogAsync()
        {
            Log.Info("ControlEvent - Opening video quality settings dialog.");

            var parameters = await GetVideoSettingsDialogParametersAsync().ConfigureAwait(true);
            // Null means fetching the parameters failed and was logged, so the dialog is not
            // opened.
            if (parameters == null)
            {
                return;
            }

            var dialogModel = this.provider(parameters);
            // The view model is kept even when the dialog is cancelled, so the property holds the
            // last opened dialog.
            this.VideoSettingsDialogViewModel = dialogModel;
            var showDialog = this.viewService.ShowDialog<VideoSettingsDialog>(this, dialogModel);
            if (showDialog == true)
            {
                var newHighStreamProfile = dialogModel.GetNewHighStreamProfile();
                var newLowStreamProfile = dialogModel.GetNewLowStreamProfile();
                var hsp = new StreamProfileInfo(newHighStreamProfile);
                var lsp = new StreamProfileInfo(newLowStreamProfile);
                // The High and Low properties are replaced first without raising any change; the
                // selection is set last and its change notification refreshes them all.
                this.HighStreamProfile = hsp;
                this.LowStreamProfile = lsp;
                this.SelectedStreamProfile = this.IsHighProfileSelected ? hsp : lsp;
            }         
        }

        private async Task<VideoSettingsDialogParameters> GetVideoSettingsDialogParametersAsync()
        {
            try
            {
                // Only Vapix and disk errors are caught and turned into null; any other exception
                // goes to the command.
                return await this.progressService.ShowProgressDialogAsync(
                    this,
                    this.videoSettingsDialogService.GetVideoSettingsDialogParametersAsync(this.camera),
                    Properties.Resources.VideoSettingsDialog_ProgressTitle,
                    Properties.Resources.VideoSettingsDialog_Progress,
                    Properties.Resources.VideoSettingsDialog_CouldNotGetCameraConfiguration).ConfigureAwait(true);
            }
            catch (Axis.Vapix.VapixException ex)
            {
                Log.Warn("Failed to get video settings dialog parameters from {0}, {1}", this.camera, ex);
                return null;
            }
            catch (DeviceDiskException ex)
            {
                Log.Warn("Failed to get video settings dialog parameters from {0}, {1}", this.camera, ex);
                return null;
            }
        }
        
        private async Task CreateProfilesAsync()
        {
            // The high profile is fetched before the low one, one after the other, on the UI
            // context.
            var hsp = await this.streamProfileHelper.GetHighStreamProfileAsync(this.camera).ConfigureAwait(true);
            var lsp = await this.streamProfileHelper.GetLowStreamProfileAsync(this.camera).ConfigureAwait(true);
            this.HighStreamProfile = new StreamProfileInfo(hsp);
            this.LowStreamProfile = new StreamProfileInfo(lsp);
        }
    }
}
