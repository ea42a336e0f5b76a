using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Private.Configuration
{
    /// <summary>
    /// Creates one kind of storage panel for the storage dialog, or returns null when that kind
    /// does not fit the camera.
    /// </summary>
    internal interface IStorageControlFactory
    {
        Task<IStorageControlViewModel> TryCreateAsync(StorageControlParameters parameters);
    }
}
