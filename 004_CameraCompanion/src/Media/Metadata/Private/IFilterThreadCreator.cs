/*
 * Declares a factory that creates a media filter thread for a camera.
 */
using Axis.MediaStreaming;
using CameraCompanion.Cameras;

namespace CameraCompanion.Media.Metadata.Private
{
    internal interface IFilterThreadCreator
    {
        IFilterThread CreateFilterThread(Camera camera);
    }
}
