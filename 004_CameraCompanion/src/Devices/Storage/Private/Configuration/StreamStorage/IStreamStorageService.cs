using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using ByteSizeLib;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Configuration;
using CameraCompanion.Devices.ActionRules;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Events;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage.Installation;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Devices.Storage.Nvr;
using CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage;
using CameraCompanion.Devices.TimeSettings;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage.Volume;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// The members of StreamStorageService that its callers use.
    /// </summary>
    internal interface IStreamStorageService
    {
        Task InstallStorageAsync(InstallCamera installCamera, SelectableNvr selectableNvr, int? retentionTimeInDays, CancellationToken ct);

        Task UninstallAsync(Camera camera, string nvrSerial, CancellationToken ct);

        Task UpdateRetentionTimeAsync(Device device, string nvrSerial, string storageId, int? retentionTimeInDays, CancellationToken ct);
    }
}
