/*
 * Packages four callbacks that receive the data for a new entry. Camera, password and invalid
 * entries go through Func delegates that return a bool, while a discovered entry goes through an
 * Action taking connection info and internet camera info. Every delegate is checked with
 * Parameter.RequiresNotNull before any is stored, and the get-only properties keep them fixed
 * afterwards.
 */
namespace CameraCompanion.Cameras.AddCameras.Items
{
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras.AddCameras.OtherSites;
    using CameraCompanion.Devices.DeviceConnection;
    using System;

    internal class AddCameraItemViewModelParameters
    {
        public AddCameraItemViewModelParameters(
            Func<CameraItemParameters, bool> appendCameraItem, 
            Func<PasswordItemParameters, bool> appendPasswordItem,
            Func<InvalidItemParameters, bool> appendInvalidItem,
            Action<LogInConnectionInfo, InternetCameraInfo> appendDiscoveredItem)
        {
            Parameter.RequiresNotNull(appendCameraItem);
            Parameter.RequiresNotNull(appendPasswordItem);
            Parameter.RequiresNotNull(appendInvalidItem);
            Parameter.RequiresNotNull(appendDiscoveredItem);

            this.AppendCameraItem = appendCameraItem;
            this.AppendPasswordItem = appendPasswordItem;
            this.AppendInvalidItem = appendInvalidItem;
            this.AppendDiscoveredItem = appendDiscoveredItem;
        }

        /// <summary>
        /// What the bool result means is decided by whoever supplies the delegate, since nothing
        /// here reads it.
        /// </summary>
        public Func<CameraItemParameters, bool> AppendCameraItem { get; }
        public Func<PasswordItemParameters, bool> AppendPasswordItem { get; }
        public Func<InvalidItemParameters, bool> AppendInvalidItem { get; }
        public Action<LogInConnectionInfo, InternetCameraInfo> AppendDiscoveredItem { get; }
    }
}
