/*
 * Extends the storage presentation text with the recorder Device and a name.
 */
namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    public interface IStorageInformationWithNvrDevice : IStorageInformation
    {
        Device NvrDevice { get; }

        string Name { get; }
    }
}
