/*
 * Immutable bundle of one discovered camera's connection details, together with three callbacks
 * for adding camera, password or invalid entries; the constructor checks the address, port and
 * callbacks before storing them.
 */
using System;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    internal class DiscoveredItemViewModelParameters
    {
        /// <summary>
        /// Arguments are taken in a different order from the property list (video source index
        /// before serial number). The last three are optional and default to null and false.
        /// </summary>
        public DiscoveredItemViewModelParameters(string address, int port, uint videoSourceIndex, string serialNumber, string password,
            Func<CameraItemViewModelParameters, bool> appendCameraItem,
            Func<PasswordItemViewModelParameters, bool> appendPasswordItem,
            Func<InvalidItemViewModelParameters, bool> appendInvalidItem, InternetCameraInfo internetCameraInfo = null,
            bool isManuallyAdded = false, bool isAddedFromOtherSite = false)
        {
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            // Only positive ports pass: 0 or -1 is rejected, 80 is accepted. No upper bound is
            // checked.
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            // All three callbacks are required, while serial number and password are stored
            // unchecked and may be null or empty.
            Parameter.RequiresNotNull(appendCameraItem, nameof(appendCameraItem));
            Parameter.RequiresNotNull(appendPasswordItem, nameof(appendPasswordItem));
            Parameter.RequiresNotNull(appendInvalidItem, nameof(appendInvalidItem));
            Address = address;
            Port = port;
            SerialNumber = serialNumber;
            VideoSourceIndex = videoSourceIndex;
            Password = password;
            AppendCameraItem = appendCameraItem;
            AppendPasswordItem = appendPasswordItem;
            AppendInvalidItem = appendInvalidItem;
            InternetCameraInfo = internetCameraInfo;
            IsManuallyAdded = isManuallyAdded;
            IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        public string Address { get; }
        public int Port { get; }
        public string SerialNumber { get; }
        public string Password { get; }
        public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; }
        public Func<PasswordItemViewModelParameters, bool> AppendPasswordItem { get; }
        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; }
        /// <summary>
        /// Null unless the caller supplies it.
        /// </summary>
        public InternetCameraInfo InternetCameraInfo { get; }
        public bool IsManuallyAdded { get; }
        public bool IsAddedFromOtherSite { get; }
        /// <summary>
        /// Unsigned, so it cannot be negative, and no range check is applied.
        /// </summary>
        public uint VideoSourceIndex { get; }
    }
}
