/*
 * Wraps a sequence of doubles for a video transformation matrix; the constructor keeps the
 * reference as given, and the setter is private.
 */
using System.Collections.Generic;

namespace CameraCompanion.Media.Streaming
{
    public class VideoInformation
    {
        public VideoInformation(IEnumerable<double> videoTransformationMatrix)
        {
            VideoTransformationMatrix = videoTransformationMatrix;
        }

        public IEnumerable<double> VideoTransformationMatrix { get; private set; }
    }
}
