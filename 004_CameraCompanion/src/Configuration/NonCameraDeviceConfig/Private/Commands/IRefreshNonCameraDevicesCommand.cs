using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.Status;
using CameraCompanion.NonCameraDevices;
using Common.Commands;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Private.Commands
{
    /// <summary>
    /// The members of RefreshNonCameraDevicesCommand that its callers use.
    /// </summary>
    internal interface IRefreshNonCameraDevicesCommand
    {

    }
}
