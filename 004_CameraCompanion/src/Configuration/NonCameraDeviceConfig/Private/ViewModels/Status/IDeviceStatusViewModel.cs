/*
 * Declares a disposable view model exposing a device's configuration status.
 */
using System;
using CameraCompanion.Configuration.ConfigurationTasks;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Status
{
    internal interface IDeviceStatusViewModel : IDisposable
    {
        ConfigurationStatus Status { get; }
    }
}
