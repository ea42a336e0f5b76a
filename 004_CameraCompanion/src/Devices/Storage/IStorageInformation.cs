/*
 * Supplies the single text used to present a storage to the user.
 */
namespace CameraCompanion.Devices.Storage
{
    public interface IStorageInformation
    {
        string StoragePresentationText { get; }
    }
}
