using Axis.Core.Contracts;
using CameraCompanion.Common.Net;
using System.Globalization;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.DeviceConnectionInfoConverter"/> that its callers use.
    /// </summary>
    public interface IInternalConnectionInfoConverter
    {
        DeviceConnectionInfo ToDeviceConnectionForLogin(Discovery.DiscoveredDevice device, IExternalDeviceInfo externalDeviceInfo);

        DeviceConnectionInfo ConvertToRemote(string deviceSerialNumber, IExternalDeviceInfo? externalDeviceInfo = null);

        LogInConnectionInfo ConvertToRemoteLogin(LogInDevice logInDevice);

        ConnectionInfo ToConnectionInfo(LogInConnectionInfo loginConnectionInfo);

        ConnectionInfo ToConnectionInfo(DeviceConnectionInfo cameraConnectionInfo, ConnectionInfo tunnelConnectionInfo);
    }
}
