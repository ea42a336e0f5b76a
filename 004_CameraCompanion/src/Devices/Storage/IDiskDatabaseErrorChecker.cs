using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Disks;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// The members of DiskDatabaseErrorChecker that its callers use.
    /// </summary>
    internal interface IDiskDatabaseErrorChecker
    {
        Task<bool> CheckIfStorageHasDatabaseErrorAsync(Camera camera, Disk disk, CancellationToken ct);
    }
}
