/*
 * Stages reported during installation: NVR and camera download, upload and configuration, SD card
 * formatting, queueing, cancellation and completion; zero is Preparing.
 */
namespace CameraCompanion.SetupWizard.InstallCameras;

public enum InstallationStatus
{
    Preparing = 0,
    NvrDownload = 1,
    NvrUpload = 2,
    NvrConfiguration = 3,
    CameraDownload = 4,
    CameraUpload = 5,
    CameraFormatSdCard = 6,
    CameraConfiguration = 7,
    DownloadCanceled = 8,
    Done = 9,
    Idle = 10,
    Queued = 11,
    QueuedForFormatting = 12
}
