/*
 * Pairs a camera's storage object, stored unchecked, with a flag that is false unless the caller
 * sets it.
 */
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public sealed class CameraStorageData
    {
        public CameraStorageData(IStorage storage, bool nvrSupportsDiskCgi = false)
        {
            Storage = storage;
            NvrSupportsDiskCgi = nvrSupportsDiskCgi;
        }

        public IStorage Storage { get; }
        public bool NvrSupportsDiskCgi { get; }
    }
}
