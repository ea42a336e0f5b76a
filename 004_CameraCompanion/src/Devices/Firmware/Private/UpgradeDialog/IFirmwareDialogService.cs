using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of FirmwareDialogService that its callers use.
    /// </summary>
    internal interface IFirmwareDialogService
    {
        Task ShowDialogAsync();

        void ShowFirmwareFileContent(string filePath);
    }
}
