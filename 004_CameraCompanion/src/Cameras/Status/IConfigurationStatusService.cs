/*
 * Declares the shared status point for devices and cameras. Notifications enter through the two
 * NotifyStatus overloads. Observables expose device status changes and per-camera configuration
 * status changes. Current status and configurability can also be queried directly by camera id,
 * device or serial number.
 */
using System;
using CameraCompanion.Devices;

namespace CameraCompanion.Cameras.Status
{
    public interface IConfigurationStatusService
    {
        IObservable<DeviceStatusNotification> DeviceStatusChanged { get; }

        IObservable<CameraConfigurationStatusNotification> ConfigurationStatusChanged(CameraId cameraId);

        CameraConfigurationStatusNotification TryGetCurrentStatus(CameraId cameraId);

        bool TryGetCurrentStatus(string serialNumber, out DeviceStatusNotification notification);

        bool IsConfigurable(CameraId cameraId);

        void NotifyStatus(CameraConfigurationStatusNotification newStatusNotification);

        void NotifyStatus(DeviceStatusNotification newStatusNotification);

        bool IsDeviceConfigurable(Device device);

        bool IsDeviceConfigurable(CameraId cameraOnDevice);

        bool IsConfigurationComplete(string serialNumber);
    }
}
