/*
 * Extension method that returns true only for the four network share and SD card error statuses,
 * including their camera database variants. Any other status gives false.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public static class StorageStatusExtensions
    {
        public static bool IsAStorageErrorStatus(this StorageStatus source)
        {
            return source == StorageStatus.NetworkShareError || 
                source == StorageStatus.NetworkShareCameraDatabaseError ||
                source == StorageStatus.SDCardError || 
                source == StorageStatus.SDCardCameraDatabaseError;
        }
    }
}
