/*
 * Declares the settable state a progress dialog binds to: title, description, progress value,
 * indeterminate mode and a cancel action.
 */
using System;
using Axis.UI.Mvvm;

namespace CameraCompanion.Common.UI.Progress.Private
{
    internal interface IProgressDialogViewModel : IExtendedDialogViewModelBase
    {
        string Title { get; set; }

        string Description { get; set; }

        double ProgressValue { get; set; }

        bool IsIndeterminate { get; set; }

        Action CancelAction { get; set; }
    }
}
