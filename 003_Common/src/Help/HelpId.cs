namespace Common.Help
{
    /// <summary>
    /// The unique indentifier for a help page.
    /// </summary>
    public enum HelpId
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order. Inserting or reordering
        /// members renumbers every later value.
        /// </summary>
        Troubleshooting,
        LiveViewWorkspace,
        PlaybackWorkspace,
        ConfigurationWorkspace,
        GetStartedPage,
        AddCamerasPage,
        FinishPage,
        LogIn,
        CreateSitePage,
        StorageSetupPage,
        ReadyToInstallPage,
        InitializeControl,
        CameraSettings,
        Customize,
        ContinuousProfileDialog,
        MotionProfileDialog,
        AddScheduleDialog,
        NetworkShareDiscoveryDialog,
        NetworkShareDialog,
        NetworkShareUserInfoControl,
        NetworkShareAddUsersControl,
        EditGeneralInformationDialog,
        EditStorageDialog,
        RemoteAccess,
        TroubleshootingRemoteAccess,
        Site,
        RemovePassword,
        EnterPassword,
        TakeSnapshotDialog,
        TroubleshootingAddCameras,
        StorageEstimate,
        VmdDialog,
        Vmd2Dialog,
        Vmd3Dialog,
        Vmd4Dialog,
        DigitalSignatureDialog,
        ContactInformationDialog,
        AccountDialog,
        AdminAccountDialog,
        TimeSettingsDialog,
        UserAccountSignInDialog,
        TiltOrientationPage,
        NetworkShareAutoControl,
        TroubleshootingStorage,
        NetworkShareCredentialsControl,
        VideoQualitySettings,
        RemoveCameraDialog,
        UserAccountDialog,
        ImageSettings,
        FirmwareDialog,
        DoorStationWindow,
        DoorStationSettingsDialog,
        AcrWorkspace,
        Restore,
        NetworkSettingsDialog,
    }
}
