namespace CameraCompanion.LiveView.CustomActions
{
    using System;
    using System.Collections.Generic;
    using Axis.UI.Mvvm;
    using CameraCompanion.LiveView.CustomActions.Private;

    /// <summary>
    /// View model of the custom actions menu item of one camera.
    /// </summary>
    internal interface ICustomActionMenuItemViewModel : IViewModelBase, IDisposable
    {
        /// <summary>
        /// The enabled custom actions of the camera.
        /// </summary>
        IEnumerable<CustomActionViewModel> CustomActionViewModels { get; }

        /// <summary>
        /// Whether there are custom actions and the camera can be reached.
        /// </summary>
        bool CanInvokeCustomActions { get; }
    }
}
