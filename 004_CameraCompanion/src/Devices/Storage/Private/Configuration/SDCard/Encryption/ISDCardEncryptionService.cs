using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Storage.Private.Configuration.SDCard.Encryption
{
    /// <summary>
    /// Turns the encryption of one memory card on or off.
    /// </summary>
    internal interface ISDCardEncryptionService
    {
        Task EnableSDCardEncryptionAsync(Device device, string diskId, CancellationToken ct);

        Task DisableSDCardEncryptionAsync(Device device, string diskId, CancellationToken ct);
    }
}
