/*
 * Numbers the removal steps explicitly from 1 to 13, and IRemoveCameraOperation exposes one per
 * step, so any ordering by value follows this list and renumbering a member changes its place.
 */
namespace CameraCompanion.Configuration.Operations.RemoveCameras
{
    internal enum OperationOrder
    {
        StopRecordings = 1,
        RemoveActionRules = 2,
        RemoveStreamProfiles = 3,
        RemoveNetworkShare = 4,
        RemoveStorageVolume = 5,
        RemoveNasSettings = 6,
        RemoveRecordingGroups = 7,
        RemoveNvrStorageDevice = 8,
        UpdateStorageQuota = 9,
        RemoveGatewayConfiguration = 10,
        RemoveCertificates = 11,
        RemoveCamera = 12,
        RemoveNorraRiaCamera = 13,
    }
}
