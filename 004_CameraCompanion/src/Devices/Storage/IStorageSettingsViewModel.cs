/*
 * Presents a camera's storage settings to a view as text and status, with a command to open the
 * storage dialog. As an IDisposable, its owner must dispose it when done.
 */
using System;
using CameraCompanion.Cameras.Status;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Storage
{
    internal interface IStorageSettingsViewModel : IViewModelBase, IDisposable
    {
        IOpenStorageDialogCommand OpenStorageDialogCommand { get; }

        string NetworkSharePath { get; }

        bool IsNetworkStorageAutoConfigurable { get; }

        string StorageText { get; }

        CameraConfigurationStatusNotification ConfigurationStatusNotification { get; }
    }
}
