/*
 * Describes usable storage on an NVR device: the NVR, display name, update flag, target serial
 * number, credentials, optional retention time and disk id. The display name is also the
 * presentation text. With makes a copy that can swap the NVR device.
 */
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

namespace CameraCompanion.Devices.Storage;

public class StreamStorageInfo : UsableStorageInformation, IStorageInformationWithNvrDevice
{
    public StreamStorageInfo(
        Device nvrDevice,
        string name,
        bool shouldBeUpdated,
        string deviceInstalledOnThisNvrSerialNumber,
        System.Net.NetworkCredential credential,
        int? retentionTimeInDays,
        string diskId = null
    )
    {
        Parameter.RequiresNotNull(nvrDevice);
        Parameter.RequiresNotNullOrWhiteSpace(deviceInstalledOnThisNvrSerialNumber);
        Parameter.RequiresNotNull(credential);
        // Retention must be null or positive; for example, 0 is rejected.
        Parameter.Requires(retentionTimeInDays is null or > 0, "Retention time must either not be set or be higher than 0.");

        NvrDevice = nvrDevice;
        Name = name;
        ShouldBeUpdated = shouldBeUpdated;
        DeviceInstalledOnThisNvrSerialNumber = deviceInstalledOnThisNvrSerialNumber;
        Credential = credential;
        // With no disk id given, one is built from the serial; serial "ABC" gives "storage_ABC".
        DiskId = diskId ?? "storage_" + DeviceInstalledOnThisNvrSerialNumber;
        RetentionTimeInDays = retentionTimeInDays;
        StoragePresentationText = Name;
    }

    public Device NvrDevice { get; }

    public string Name { get; }

    public bool ShouldBeUpdated { get; }

    public string DeviceInstalledOnThisNvrSerialNumber { get; }

    public System.Net.NetworkCredential Credential { get; }

    public override string DiskId { get; }

    public override string StoragePresentationText { get; }

    public int? RetentionTimeInDays { get; }

    /// <summary>
    /// Copies every other value, including the current DiskId. A derived default id therefore stays
    /// unchanged even if the serial number would differ.
    /// </summary>
    public StreamStorageInfo With(
        With<Device> nvrDevice = default)
    {
        return new StreamStorageInfo(
            nvrDevice.Or(NvrDevice),
            this.Name,
            this.ShouldBeUpdated,
            this.DeviceInstalledOnThisNvrSerialNumber,
            this.Credential,
            this.RetentionTimeInDays,
            this.DiskId);
    }
}
