using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using CameraCompanion.Sites.InternetSites.Models;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites;
using Common.Extensions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.DeviceConnection
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.DeviceConnection.Private.DeviceLoginConnectionService"/> that its callers use.
    /// </summary>
    public interface IDeviceLoginConnectionService
    {
        IEnumerable<LogInDevice> GetDevices();

        LogInDevice GetDevice(string serialNumber);

        IEnumerable<Task<LogInConnectionInfo>> GetConnections(LogInDevice logInDevice, CancellationToken ct);

        bool TryGetPreviousDeviceConnection(string serialNumber, out DeviceConnectionInfo connection);
    }
}
