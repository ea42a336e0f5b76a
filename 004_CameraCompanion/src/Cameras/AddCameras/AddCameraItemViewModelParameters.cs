/*
 * Holds four callbacks, one for each kind of item: camera, password, invalid and discovered. Code
 * that produces those items receives this one object instead of four separate delegates. The
 * constructor checks each callback with RequiresNotNull before storing any of them. Nothing in the
 * class reassigns the private setters, so the four properties keep the constructor's values for
 * the object's lifetime.
 */
using System;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Cameras.AddCameras
{
    internal class AddCameraItemViewModelParameters
    {
        public AddCameraItemViewModelParameters(
            Func<CameraItemViewModelParameters, bool> appendCameraItem,
            Func<PasswordItemViewModelParameters, bool> appendPasswordItem,
            Func<InvalidItemViewModelParameters, bool> appendInvalidItem,
            Action<DeviceConnectionInfo, InternetCameraInfo> appendDiscoveredItem)
        {
            appendCameraItem.RequiresNotNull(nameof(appendCameraItem));
            appendPasswordItem.RequiresNotNull(nameof(appendPasswordItem));
            appendInvalidItem.RequiresNotNull(nameof(appendInvalidItem));
            appendDiscoveredItem.RequiresNotNull(nameof(appendDiscoveredItem));

            AppendCameraItem = appendCameraItem;
            AppendPasswordItem = appendPasswordItem;
            AppendInvalidItem = appendInvalidItem;
            AppendDiscoveredItem = appendDiscoveredItem;
        }

        public Func<CameraItemViewModelParameters, bool> AppendCameraItem { get; private set; }

        public Func<PasswordItemViewModelParameters, bool> AppendPasswordItem { get; private set; }

        public Func<InvalidItemViewModelParameters, bool> AppendInvalidItem { get; private set; }

        /// <summary>
        /// Unlike the other three callbacks, this one returns nothing, so the caller gets no result
        /// back from it.
        /// </summary>
        public Action<DeviceConnectionInfo, InternetCameraInfo> AppendDiscoveredItem { get; private set; }
    }
}
