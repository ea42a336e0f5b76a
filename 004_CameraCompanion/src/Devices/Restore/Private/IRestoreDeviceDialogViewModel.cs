/*
 * Dialog model for a restore: lists the names of the affected devices and holds a settable choice
 * on restoring network settings.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;

namespace CameraCompanion.Devices.Restore.Private
{
    internal interface IRestoreDeviceDialogViewModel : IExtendedDialogViewModelBase
    {
        IEnumerable<string> AffectedDevicesNames { get; }

        bool RestoreNetworkSettings { get; set; }
    }
}
