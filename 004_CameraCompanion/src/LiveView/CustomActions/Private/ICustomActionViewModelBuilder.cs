namespace CameraCompanion.LiveView.CustomActions.Private
{
    using System.Collections.Generic;
    using Axis.Vapix.ActionRules;
    using Cameras;

    /// <summary>
    /// Builds view models for the enabled custom action rules of a camera.
    /// </summary>
    internal interface ICustomActionViewModelBuilder
    {
        /// <summary>
        /// Builds one view model per enabled custom action rule that parses.
        /// </summary>
        IEnumerable<CustomActionViewModel> BuildCustomActionViewModels(Camera camera, IEnumerable<ActionRule> customActionRules);
    }
}
