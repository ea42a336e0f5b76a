/*
 * Wraps a camera removal operation according to the given removal options.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    internal interface IRemoveOperationDecorator
    {
        /// <summary>
        /// The return type is IRemoveCameraOperation, the same as the input, so a decorated
        /// operation can be used wherever the undecorated one was.
        /// </summary>
        IRemoveCameraOperation DecorateWithSpecifiedOptions(IRemoveCameraOperation removeCameraOperation, RemoveCameraOptions removeCameraOptions);
    }
}
