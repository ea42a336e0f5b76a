/*
 * Lists storage states, with separate error values for each storage kind. Unknown is the default
 * zero value.
 */
namespace CameraCompanion.Configuration.ConfigurationTasks
{
    public enum StorageStatus
    {
        Unknown,
        SDCard,
        NetworkShare,
        StreamStorage,
        NoStorage,
        SDCardError,
        NetworkShareError,
        NetworkShareCameraDatabaseError,
        SDCardCameraDatabaseError,
    }
}
