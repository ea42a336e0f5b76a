/*
 * The two storage kinds; SDCard, with value 0, is the enum's default value.
 */
namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard
{
    internal enum StorageType
    {
        SDCard = 0,
        NetworkShare = 1
    }
}
