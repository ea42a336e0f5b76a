using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.UserOperations;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Properties;
using CameraCompanion.Sites.Access.Password;
using Common.OS;
using Common.Settings;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.NetworkStorage
{
    /// <summary>
    /// The members of NetworkShareWebLinkService that its callers use.
    /// </summary>
    internal interface INetworkShareWebLinkService
    {
        Task OpenWebLinkAsync(IViewModelBase owner, string address);

        Task OpenNvrWebLinkAsync(IViewModelBase owner, DeviceConnectionInfo nvrDeviceConnectionInfo);
    }
}
