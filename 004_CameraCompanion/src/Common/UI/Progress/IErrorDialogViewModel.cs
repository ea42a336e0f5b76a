/*
 * Declares a camera error dialog view model. Unlike the grouped device variant, it exposes total
 * failure as a WPF Visibility instead of a bool.
 */
using System.Collections.Generic;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras;

namespace CameraCompanion.Common.UI.Progress
{
    public interface IErrorDialogViewModel : IExtendedDialogViewModelBase
    {
        IEnumerable<Camera> CamerasWithError { get; }

        Visibility AllCamerasFailedVisibility { get; }

        string WarningText { get; }
    }
}
