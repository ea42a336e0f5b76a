/*
 * Describes storage that is reached through a recorder device. It holds the recorder and whether
 * the device is installed on it, and derives both its name and its display text from the
 * recorder's serial number.
 */
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Properties;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage
{
    public class TunnelStorageInfo : IStorageInformationWithNvrDevice
    {
        public TunnelStorageInfo(Device nvrDevice, bool isDeviceInstalledOnNvr)
        {
            // Name and StoragePresentationText both dereference NvrDevice, so it must not be null.
            Parameter.RequiresNotNull(nvrDevice, nameof(nvrDevice));

            NvrDevice = nvrDevice;
            IsDeviceInstalledOnNvr = isDeviceInstalledOnNvr;
        }

        public Device NvrDevice { get; }

        public bool IsDeviceInstalledOnNvr { get; }

        /// <summary>The tunnel knows the recorder only by its serial number.</summary>
        public string Name => NvrDevice.SerialNumber;

        public string StoragePresentationText => Resources.Storage_ObbeVia_Recorder + " - " + NvrDevice.SerialNumber;
    }
}
