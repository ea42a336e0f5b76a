/*
 * Declares a disposable command helper. It is given predicates on device status, camera
 * configuration status and connection status, plus an action, and is queried through CanExecute.
 */
using System;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Common.UI.Commands
{
    internal interface IDeviceCommandService : IDisposable
    {
        bool CanExecute();

        void RegisterPredicates(
            Predicate<DeviceStatusNotification> deviceStatusPredicate,
            Predicate<CameraConfigurationStatusNotification> cameraStatusPredicate,
            Predicate<ConnectionStatus> invalidConnectionStatusPredicate);

        void RegisterAction(Action action);
    }
}
