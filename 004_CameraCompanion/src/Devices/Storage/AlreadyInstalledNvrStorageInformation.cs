/*
 * Describes a storage location that is already installed on an NVR device, holding that device and
 * a display name; both must be supplied.
 */
using Axis.Core.Contracts;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Storage;

internal class AlreadyInstalledNvrStorageInformation : AlreadyInstalledStorageInformation, IStorageInformationWithNvrDevice
{
    public AlreadyInstalledNvrStorageInformation(Device nvrDevice, string name)
    {
        Parameter.RequiresNotNull(nvrDevice);
        Parameter.RequiresNotNullOrWhiteSpace(name);

        NvrDevice = nvrDevice;
        Name = name;
    }

    public Device NvrDevice { get; }

    public string Name { get; }
}
