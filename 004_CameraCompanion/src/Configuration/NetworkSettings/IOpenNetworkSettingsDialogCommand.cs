using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Configuration.NetworkSettings.Private.Dialog;
using CameraCompanion.Configuration.NetworkSettings.Private.Service;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices;
using CameraCompanion.Properties;
using Common.Commands;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Configuration.NetworkSettings
{
    /// <summary>
    /// The members of OpenNetworkSettingsDialogCommand that its callers use.
    /// </summary>
    internal interface IOpenNetworkSettingsDialogCommand
    {

    }
}
