using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.CollectionChanges;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using Common.Commands;
using System.Reactive.Disposables;
using System;

namespace CameraCompanion.Configuration.Private.Cameras.Private.DoorStation
{
    /// <summary>
    /// The members of OpenDoorStationSettingsDialogCommand that its callers use.
    /// </summary>
    internal interface IOpenDoorStationSettingsDialogCommand
    {

    }
}
