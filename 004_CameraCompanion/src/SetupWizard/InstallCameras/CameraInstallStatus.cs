/*
 * Result of installing one camera. Zero is UnknownError, so an unset value reads as an error.
 * Values 1 to 18 name failure kinds, 19 to 21 are in-progress states, and Ok is 22.
 */
namespace CameraCompanion.SetupWizard.InstallCameras;

public enum CameraInstallStatus
{
    UnknownError = 0,
    NoContact = 1,
    InvalidCredentials = 2,
    UntrustedCertificate = 3,
    AgentInstallationError = 4,
    VmdInstallationError = 5,
    DoorStationInstallationError = 6,
    CaptureModeInstallationError = 7,
    UserInstallationError = 8,
    CaptureFrequencyError = 9,
    NetworkShareInstallationError = 10,
    SDCardInstallationError = 11,
    NvrInstallationError = 12,
    StorageInstallationError = 13,
    DnsInstallationError = 14,
    StatusIndicationInstallationError = 15,
    RecordingsInstallationError = 16,
    DateTimeInstallationError = 17,
    FactoryDefaultError = 18,
    Restoring = 19,
    WaitingToInstall = 20,
    Installing = 21,
    Ok = 22
}
