/*
 * Declares a synchronous listing of video controllers as an enumerable sequence.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Video.Configuration.Private.GraphicsCards.Private
{
    internal interface IVideoControllerSearcher
    {
        IEnumerable<VideoController> ListControllers();
    }
}
