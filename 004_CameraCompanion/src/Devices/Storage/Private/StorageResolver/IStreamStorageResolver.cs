using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using ByteSizeLib;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Caching.Nvr;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Exceptions;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Storage;
using CameraCompanion.Metadata.Nvr.RecordingStatus;
using CameraCompanion.Recordings.RecordedVideoProvider;
using CameraCompanion.Wrappers.Vapix.Nvr.Storage;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Storage.Private.StorageResolver
{
    /// <summary>
    /// The members of StreamStorageResolver that its callers use.
    /// </summary>
    internal interface IStreamStorageResolver
    {
        Task<IStorage> TryGetAsync(Camera camera);
    }
}
