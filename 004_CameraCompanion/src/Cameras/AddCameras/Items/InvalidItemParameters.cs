/*
 * Immutable description of a camera entry that cannot be added, built by the add flow when a
 * camera is not supported or its firmware is not supported.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal class InvalidItemParameters
    {
        public InvalidItemParameters(string address, uint port, AddCameraInfo cameraInfo, CameraItemStatus status, OtherSites.InternetCameraInfo internetCameraInfo, bool isManuallyAdded = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            // Only InvalidFirmware and NotSupported pass, and any other status fails with a
            // message naming it; cameraInfo may be null, as it is for NotSupported from the add
            // flow.
            Parameter.Requires(status == CameraItemStatus.InvalidFirmware || status == CameraItemStatus.NotSupported, $"status was {status}");

            Address = address;
            Port = port;
            Status = status;
            InternetCameraInfo = internetCameraInfo;
            CameraInfo = cameraInfo;
            IsManuallyAdded = isManuallyAdded;
        }

        public string Address { get; }
        public AddCameraInfo CameraInfo { get; }
        public uint Port { get; }
        public CameraItemStatus Status { get; }
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; }
        public bool IsManuallyAdded { get; }
    }
}
