namespace CameraCompanion.LiveView.CustomActions.Private
{
    using Cameras;

    /// <summary>
    /// Handles a failed custom action on a camera.
    /// </summary>
    internal interface ICustomActionErrorHandler
    {
        /// <summary>
        /// Shows that the custom action failed on the camera.
        /// </summary>
        void Handle(Camera camera, string customActionName);
    }
}
