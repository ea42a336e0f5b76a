namespace Common.Help.Private
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;


    /// <summary>
    /// Identifies the HTML help file image for each HelpId.
    /// </summary>
    // High coupling (>30 classes referenced) intentional in order to have only a minimal dictionary initialization.
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "High coupling intentional in order to have only a minimal dictionary initialization.")]
    internal static class HelpIdFileNames
    {
        /// <summary>
        /// Identifies the help file for a corresponding HelpId.
        /// Key = HelpId.
        /// Value = Corresponding HTML file name.
        /// </summary>
        internal static readonly IDictionary<HelpId, string> HelpListFiles = new Dictionary<HelpId, string>
            {
                { HelpId.AcrWorkspace, "acr_workspace.html" },
                { HelpId.AddCamerasPage, "add_cameras.html" },
                { HelpId.AddScheduleDialog, "add_schedule.html" },
                { HelpId.NetworkShareDialog, "add_share.html" },
                { HelpId.NetworkShareAutoControl, "automatic_storage_installation.html" },
                { HelpId.InitializeControl, "camera_companion.html" },
                { HelpId.CameraSettings, "configuration_camera_settings.html" },
                { HelpId.Customize, "configuration_customize.html" },
                { HelpId.ConfigurationWorkspace, "configuration_workspace.html" },
                { HelpId.ContactInformationDialog, "contact_information_dialog.html" },
                { HelpId.ContinuousProfileDialog, "continuous_profile.html" },
                { HelpId.CreateSitePage, "create_site.html" },
                { HelpId.DigitalSignatureDialog, "digital_signature_dialog.html" },
                { HelpId.DoorStationWindow, "door_station.html" },
                { HelpId.DoorStationSettingsDialog, "door_station_settings.html" },
                { HelpId.AdminAccountDialog, "edit_admin_account_dialog.html" },
                { HelpId.EditGeneralInformationDialog, "edit_general.html" },
                { HelpId.EditStorageDialog, "edit_storage.html" },
                { HelpId.AccountDialog, "enable_edit_user_account_dialog.html" },
                { HelpId.EnterPassword, "enter_password.html" },
                { HelpId.FinishPage, "finish.html" },
                { HelpId.FirmwareDialog, "firmware.html" },
                { HelpId.GetStartedPage, "intro.html" },
                { HelpId.ImageSettings, "image_settings.html" },
                { HelpId.LiveViewWorkspace, "live_view_workspace.html" },
                { HelpId.LogIn, "login.html" },
                { HelpId.MotionProfileDialog, "motion_profile.html" },
                { HelpId.UserAccountDialog, "solmebex_sign_out.html" },
                { HelpId.UserAccount, "solmebex_sign_out.html" },
                { HelpId.NetworkSettingsDialog, "network_settings.html" },
                { HelpId.ReadyToInstallPage, "ready_to_install.html" },
                { HelpId.PlaybackWorkspace, "recordings_workspace.html" },
                { HelpId.RemoteAccess, "remote_access.html" },
                { HelpId.ConfigurationRemoteAccess, "remote_access.html" },
                { HelpId.RemoveCameraDialog, "remove_camera_dialog.html" },
                { HelpId.RemovePassword, "remove_password.html" },
                { HelpId.Restore, "restore.html" },
                { HelpId.TiltOrientationPage, "set_tilt_orientation.html" },
                { HelpId.StorageSetupPage, "set_up_storage.html" },
                { HelpId.NetworkShareAddUsersControl, "share_assign_users.html" },
                { HelpId.NetworkShareCredentialsControl, "share_credentials.html" },
                { HelpId.NetworkShareDiscoveryDialog, "share_discovery.html" },
                { HelpId.NetworkShareUserInfoControl, "share_setup_storage.html" },
                { HelpId.Site, "site_configuration.html" },
                { HelpId.StorageEstimate, "storage_estimate.html" },
                { HelpId.TakeSnapshotDialog, "take_snapshot_dialog.html" },
                { HelpId.TimeSettingsDialog, "time_settings_dialog.html" },
                { HelpId.Troubleshooting, "troubleshooting.html" },
                { HelpId.TroubleshootingRemoteAccess, "troubleshooting_remote_access.html" },
                { HelpId.TroubleshootingAddCameras, "troubleshooting_camera_discovery.html" },
                { HelpId.TroubleshootingStorage, "troubleshooting_storage.html" },
                { HelpId.UserAccountSignInDialog, "user_account_dialog.html" },
                { HelpId.SignInDialog, "user_account_dialog.html" },
                { HelpId.Signin, "user_account_dialog.html" },
                { HelpId.VideoQualitySettings, "video_quality_settings.html" },
                { HelpId.VmdDialog, "vmd_config.html" },
                { HelpId.Vmd2Dialog, "vmd2_config.html" },
                { HelpId.Vmd3Dialog, "vmd3_config.html" },
                { HelpId.Vmd4Dialog, "vmd4_config.html" }
            };
    }
}
