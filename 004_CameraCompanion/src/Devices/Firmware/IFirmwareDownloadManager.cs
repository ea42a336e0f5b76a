using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.Web.FirmwareLegacy;
using Axis.Web.Net;
using Axis.Web.OAuth;
using CameraCompanion.SignIn.SolmeBex.OAuth;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareDownloadManager that its callers use.
    /// </summary>
    internal interface IFirmwareDownloadManager
    {
        Task<string> DownloadFirmwareAsync(FirmwareInfo firmwareInfo, string modelName, Action<DownloadTaskProgress> downloadProgress, CancellationToken ct);

        Stream GetFirmwareStream(FirmwareInfo firmwareInfo, string modelName);
    }
}
