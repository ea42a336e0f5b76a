/*
 * Exposes a list of configuration progress steps together with a progress step text.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.Private
{
    internal interface IConfigurationProgressControlViewModel : IViewModelBase
    {
        IList<IConfigurationProgressStep> ProgressSteps { get; }

        string ProgressStepText { get; }
    }
}
