/*
 * Carries one change to the device collection as a non-blank serial number and the action applied
 * to it; the constructor is internal, so only this assembly creates notifications.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.CollectionChanges
{
    public class DeviceCollectionChangeNotification
    {
        internal DeviceCollectionChangeNotification(DeviceCollectionChangeAction action, string serialNumer)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumer, nameof(serialNumer));

            SerialNumber = serialNumer;
            Action = action;
        }

        public string SerialNumber { get; }

        public DeviceCollectionChangeAction Action { get; }
    }
}
