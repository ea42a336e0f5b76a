using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.SetupWizard.InstallCameras;
using Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// The members of ChangeStorageConfigurationService that its callers use.
    /// </summary>
    internal interface IChangeStorageConfigurationService
    {
        Task ChangeConfigurationAsync(IList<Camera> cameras, StorageConfiguration storageConfiguration, CancellationToken ct);
    }
}
