/*
 * Declares an error dialog view model that lists devices grouped by name. It also exposes an
 * all-failed flag and warning text.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;

namespace CameraCompanion.Common.UI.Progress
{
    public interface IErrorDialogExtendedViewModel : IExtendedDialogViewModelBase
    {
        IReadOnlyList<IDeviceGroupViewModel> DevicesWithError { get; }

        bool AllDevicesFailed { get; }

        string WarningText { get; }
    }
}
