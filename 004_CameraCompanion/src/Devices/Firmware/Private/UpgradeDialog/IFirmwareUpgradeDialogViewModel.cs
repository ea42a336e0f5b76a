using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using Common.Help;
using System.Windows;

namespace CameraCompanion.Devices.Firmware.Private.UpgradeDialog
{
    /// <summary>
    /// The members of FirmwareUpgradeDialogViewModel that its callers use.
    /// </summary>
    internal interface IFirmwareUpgradeDialogViewModel
    {
        IUpgradeContentViewModel UpgradeContentViewModel { get; set; }
    }
}
