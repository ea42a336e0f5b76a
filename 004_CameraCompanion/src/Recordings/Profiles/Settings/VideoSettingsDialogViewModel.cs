/*
 * Runs the video settings dialog: it creates a split-video view model for the camera, then a
 * profile settings view model that receives that view model's high and low video ids. The dialog
 * mostly forwards to these two children, exposes visibility and tooltip state for the view, and
 * returns the edited stream profiles by delegating to the profile settings view model.
 */
using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
using System;
using Common.Help;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class VideoSettingsDialogViewModel : ConsistentDialogViewModelBase, IVideoSettingsDialogViewModel
    {
        public VideoSettingsDialogViewModel(
            VideoSettingsDialogParameters videoSettingsDialogParameters,
            IHelpService helpService,
            IVideoSettingsDialogSettings videoDialogSettings,
            Func<ProfileSettingsControlViewModelParameters, IProfileSettingsControlViewModel> provider,
            Func<Camera, ISplitVideoControlViewModel> splitVideoControlViewModelProvider) :
            base(videoDialogSettings, helpService, HelpId.VideoSettings)
        {
            Parameter.RequiresNotNull(videoSettingsDialogParameters);

            // Created first, because its high and low video ids are needed to build the profile
            // settings parameters below.
            SplitVideoControlViewModel = splitVideoControlViewModelProvider(videoSettingsDialogParameters.Camera);
            IsMultistreamingSupported = videoSettingsDialogParameters.IsMultistreamingSupported;

            var profileControlParameters = new ProfileSettingsControlViewModelParameters(videoSettingsDialogParameters.LowStreamProfile, videoSettingsDialogParameters.HighStreamProfile,
                videoSettingsDialogParameters.SupportedResolutions, SplitVideoControlViewModel.GetHighVideoId(), SplitVideoControlViewModel.GetLowVideoId(), videoSettingsDialogParameters.IsMultistreamingEnabled,
                videoSettingsDialogParameters.IsSultanDevice);

            ProfileSettingsControlViewModel = provider(profileControlParameters);
        }

        public ISplitVideoControlViewModel SplitVideoControlViewModel { get; }

        public IProfileSettingsControlViewModel ProfileSettingsControlViewModel { get; }

        /// <summary>
        /// Read live from the multistreaming view model, so it reflects the user's current choice
        /// rather than the value passed into the dialog.
        /// </summary>
        public bool IsMultistreamingEnabled => ProfileSettingsControlViewModel.MultistreamingControlViewModel.IsMultistreamingEnabled;

        public bool IsMultistreamingSupported { get => Get<bool>(); private set => Set(value); }

        /// <summary>
        /// The setter raises a change for every property, so the computed ShowHideSettingsTooltip
        /// updates in the view as well.
        /// </summary>
        public bool IsHidingSettings
        {
            get => Get<bool>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Shows the action the button will take: "show" while settings are hidden, "hide" while
        /// they are visible.
        /// </summary>
        public string ShowHideSettingsTooltip => IsHidingSettings ? Resources.VideoSettingsDialog_ShowSettings : Resources.VideoSettingsDialog_HideSettings;

        /// <summary>
        /// Depends only on whether multistreaming is supported, not on whether it is currently
        /// enabled.
        /// </summary>
        public Visibility MultistreamingVisibility
        {
            get
            {
                if (!IsMultistreamingSupported)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility HelpVisibility => Visibility.Visible;

        public Visibility CloseVisibility => Visibility.Visible;

        /// <summary>
        /// Each call builds a fresh profile from the current selections in the profile settings
        /// view model.
        /// </summary>
        public StreamProfile GetNewHighStreamProfile()
        {
            return ProfileSettingsControlViewModel.GetNewHighStreamProfile();
        }

        public StreamProfile GetNewLowStreamProfile()
        {
            return ProfileSettingsControlViewModel.GetNewLowStreamProfile();
        }
    }
}
