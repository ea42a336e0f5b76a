using Axis.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Common.UI.Controls.Messages;
using CameraCompanion.Common.UI.Progress;
using CameraCompanion.Devices.Firmware.Private.Validation;
using CameraCompanion.Properties;
using Common.Help;
using System.Threading.Tasks;
using System.Threading;
using System;
using Axis.Web.FirmwareLegacy;

namespace CameraCompanion.Devices.Firmware
{
    /// <summary>
    /// The members of FirmwareDialogViewModel that its callers use.
    /// </summary>
    internal interface IFirmwareDialogViewModel
    {
        string ModelName { get; }

        FirmwareVersion CurrentFirmwareVersion { get; }

        bool IsLoading { get; }

        string StatusMessage { get; }

        MessageType StatusMessageType { get; }

        bool IsUpgradeAvailable { get; }

        bool CanUpgrade { get; }

        FirmwareVersion LatestFirmwareVersion { get; }

        System.Windows.Input.ICommand SelectLocalFileCommand { get; }

        string LocalFirmwareFilePath { get; }

        bool HasLocalFirmwareFileBeenChosen { get; }

        bool ShowLocalFileLink { get; }

        bool UpgradeFromLocalFile { get; }

        bool HasMultipleUpgradeOptions { get; }
    }
}
