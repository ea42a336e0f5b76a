using System;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras.Items
{
    /// <summary>
    /// The discovered item parameters.
    /// </summary>
    internal class DiscoveredItemParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveredItemParameters"/> class.
        /// </summary>
        /// <param name="address">Address of the camera.</param>
        /// <param name="port">Port for camera web interface.</param>
        /// <param name="videoSourceIndex">Video source index 0..n.</param>
        /// <param name="serialNumber">Serial number of the camera.</param>
        /// <param name="password">Password to log in/ log out to device.</param>
        /// <param name="appendCameraItem">Method for appending camera item in caller.</param>
        /// <param name="appendPasswordItem">Method for appending password item in caller.</param>
        /// <param name="appendInvalidItem">Method for appending invalid item in caller.</param>
        /// <param name="internetCameraInfo">Camera connection information if camera should be added from My Internet Camera.</param>
        /// <param name="isManuallyAdded">Whether added manually with mDNS query.</param>
        /// <param name="isAddedFromOtherSite">Is item added from other site.</param>
        public DiscoveredItemParameters(string address, uint port, uint videoSourceIndex, string serialNumber, string password, Func<CameraItemParameters, bool> appendCameraItem, Func<PasswordItemParameters, bool> appendPasswordItem, Func<InvalidItemParameters, bool> appendInvalidItem, InternetCameraInfo internetCameraInfo = null, bool isManuallyAdded = false, bool isAddedFromOtherSite = false)
        {
            // The address must not be blank, because it is shown and filtered on and used to
            // contact the device.
            Parameter.RequiresNotNullOrWhiteSpace(address, nameof(address));
            // All three callbacks are required; the view model invokes them without null checks.
            Parameter.RequiresNotNull(appendCameraItem, nameof(appendCameraItem));
            Parameter.RequiresNotNull(appendPasswordItem, nameof(appendPasswordItem));
            Parameter.RequiresNotNull(appendInvalidItem, nameof(appendInvalidItem));

            // The password and serial number are not validated and may be null or empty.
            this.Address = address;
            this.Port = port;
            this.SerialNumber = serialNumber;
            // The index is stored, but the view model reads its index from the internet camera
            // info instead.
            this.VideoSourceIndex = videoSourceIndex;
            this.Password = password;
            this.AppendCameraItem = appendCameraItem;
            this.AppendPasswordItem = appendPasswordItem;
            this.AppendInvalidItem = appendInvalidItem;
            // Null means an ordinary discovered device. A non-null value limits adding to its
            // single video source index.
            this.InternetCameraInfo = internetCameraInfo;
            this.IsManuallyAdded = isManuallyAdded;
            this.IsAddedFromOtherSite = isAddedFromOtherSite;
        }

        /// <summary>
        /// Gets the address of the camera.
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// Gets the port for camera web interface.
        /// </summary>
        public uint Port { get; }

        /// <summary>
        /// Gets the serial number of the camera.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the password to log in/ log out to device.
        /// </summary>
        public string Password { get; }

        /// <summary>
        /// Gets the method for appending camera item in caller.
        /// </summary>
        public Func<CameraItemParameters, bool> AppendCameraItem { get; }

        /// <summary>
        /// Gets the method for appending password item in caller.
        /// </summary>
        public Func<PasswordItemParameters, bool> AppendPasswordItem { get; }

        /// <summary>
        /// Gets the method for appending invalid item in caller.
        /// </summary>
        public Func<InvalidItemParameters, bool> AppendInvalidItem { get; }

        /// <summary>
        /// Gets the camera video source index information if camera should be added from My Internet Camera.
        /// </summary>
        public InternetCameraInfo InternetCameraInfo { get; }

        /// <summary>
        /// Gets whether added manually with mDNS query.
        /// </summary>
        public bool IsManuallyAdded { get; }

        /// <summary>
        /// Gets whether added from other site.
        /// </summary>
        public bool IsAddedFromOtherSite { get; }

        /// <summary>
        /// Gets video source index 0..n.
        /// </summary>
        public uint VideoSourceIndex { get; }
    }
}
