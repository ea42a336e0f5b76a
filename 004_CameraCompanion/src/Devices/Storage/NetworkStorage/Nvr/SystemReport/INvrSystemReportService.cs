using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Wrappers.Vapix.Maintenance;
using Common.FileSystem;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.SystemReport
{
    /// <summary>
    /// The members of NvrSystemReportService that its callers use.
    /// </summary>
    internal interface INvrSystemReportService
    {
        Task CreateSystemReportsAsync(string outputBaseDirectory, CancellationToken ct);
    }
}
