using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Web;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Devices.Cache;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.Firmware.Nvr;
using CameraCompanion.Devices.Firmware.PostOperations;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Devices.Restart;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;
using CameraCompanion.Sites.InternetSites;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System;
using Telvonex.Firmware;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareUpgradeService that its callers use.
    /// </summary>
    internal interface IFirmwareUpgradeService
    {
        Task UpgradeAsync(IReadOnlyCollection<FirmwareUpgradeInfoBase> upgradeInfoList);
    }
}
