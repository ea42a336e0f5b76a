/*
 * Declares a disposable device item view model identified by serial number.
 */
using System;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.ViewModels.Item
{
    internal interface IDeviceItemViewModel : IDisposable, IViewModelBase
    {
        string SerialNumber { get; }
    }
}
