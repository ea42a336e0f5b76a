using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.Disks;
using Axis.Vapix;
using CameraCompanion.Devices.Api;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Storage.Disks;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Nvr
{
    /// <summary>
    /// The members of NvrDiskEncryptionService that its callers use.
    /// </summary>
    internal interface INvrDiskEncryptionService
    {
        Task<bool> EncryptDiskIfNeededAsync(Device device, string diskPassword, CancellationToken ct);
    }
}
