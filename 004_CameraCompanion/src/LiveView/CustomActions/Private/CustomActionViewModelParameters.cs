namespace CameraCompanion.LiveView.CustomActions.Private
{
    using Axis.Core.Contracts;
    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.ActionRules.CustomAction;

    /// <summary>
    /// Parameters class used when building a custom action view model.
    /// </summary>
    internal class CustomActionViewModelParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomActionViewModelParameters"/> class. 
        /// </summary>
        /// <param name="name">The custom action name.</param>
        /// <param name="camera">The camera.</param>
        /// <param name="virtualPort">The virtual port for the custom action.</param>
        /// <param name="customActionType">The type of the custom action.</param>
        public CustomActionViewModelParameters(string name, Camera camera, uint virtualPort, CustomActionType customActionType)
        {
            // Name must have visible text, since it is shown as the action label and in error
            // messages.
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(camera);
            
            this.Name = name;
            this.Camera = camera;
            // Zero is accepted here; the builder only guarantees it parsed as an unsigned integer.
            this.VirtualPort = virtualPort;
            this.CustomActionType = customActionType;
        }

        /// <summary>
        /// Gets the name of the custom action.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the camera.
        /// </summary>
        public Camera Camera { get; }

        /// <summary>
        /// Gets the virtual port for the custom action.
        /// </summary>
        public uint VirtualPort { get; }

        /// <summary>
        /// Gets the type of the custom action.
        /// </summary>
        public CustomActionType CustomActionType { get; }
    }
}
