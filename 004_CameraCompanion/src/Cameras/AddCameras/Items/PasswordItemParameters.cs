/*
 * Immutable inputs for a password item: where the camera is, its serial number, and the two
 * callbacks that can append either a camera item or an invalid item.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    internal class PasswordItemParameters
    {
        public PasswordItemParameters(string address, uint port, string serialNumber, Func<CameraItemParameters, bool> appendCameraItem, Func<InvalidItemParameters, bool> appendInvalidItem, OtherSites.InternetCameraInfo internetCameraInfo, bool isManuallyAdded = false)
        {
            // Address must be non-blank and both callbacks present; serial number and internet
            // camera info are not checked and may be null, e.g. the manual add flow passes null
            // internet info.
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.RequiresNotNull(appendCameraItem);
            Parameter.RequiresNotNull(appendInvalidItem);

            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            AppendCameraItem = appendCameraItem;
            AppendInvalidItem = appendInvalidItem;
            InternetCameraInfo = internetCameraInfo;
            IsManuallyAdded = isManuallyAdded;
        }

        public string Address { get; }
        public uint Port { get; }
        public string SerialNumber { get; }
        public Func<CameraItemParameters, bool> AppendCameraItem { get; }
        public Func<InvalidItemParameters, bool> AppendInvalidItem { get; }
        public OtherSites.InternetCameraInfo InternetCameraInfo { get; }
        public bool IsManuallyAdded { get; }
    }
}
