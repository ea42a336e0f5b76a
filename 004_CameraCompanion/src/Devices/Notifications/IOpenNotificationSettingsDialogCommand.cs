using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Cameras;
using CameraCompanion.Common.Service.Dialog;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.Cache;
using CameraCompanion.NorraRia.Devices;
using CameraCompanion.Properties;
using CameraCompanion.Wrappers.Connect.Devices;
using Common.Commands;
using System.Collections.Generic;
using System;

namespace CameraCompanion.Devices.Notifications
{
    /// <summary>
    /// The members of OpenNotificationSettingsDialogCommand that its callers use.
    /// </summary>
    internal interface IOpenNotificationSettingsDialogCommand
    {

    }
}
