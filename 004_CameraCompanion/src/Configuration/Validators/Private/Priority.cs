/*
 * Values are implicit, running from 0 for RecordedVideoProvider to 6 for StorageValidation, so
 * reordering the members changes their numbers.
 */
namespace CameraCompanion.Configuration.Validators.Private
{
    internal enum Priority
    {
        RecordedVideoProvider,
        NvrTunnelMissingStorageDevice,
        RecordingConfiguration,
        MotionAcapInstallation,
        UpgradeActionAndStreamProfiles,
        MissingStreamProfiles,
        StorageValidation,
    }
}
