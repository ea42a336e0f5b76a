/*
 * Describes one progress step for display: its OperationStatus, its text and tooltip description,
 * and the text opacity and font weight used for styling.
 */
using System.Windows;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private
{
    internal interface IConfigurationProgressStep : IViewModelBase
    {
        OperationStatus OperationStatus { get; }

        string StepText { get; }

        string ToolTipOperationDescription { get; }

        double StepTextOpacity { get; }

        FontWeight StepFontWeight { get; }
    }
}
