/*
 * Immutable bundle of settings for a video control view model. The camera, stream profile quality,
 * view mode identifier and linking flag are required, while PTZ support and the split, full-screen
 * and sequence flags default to false.
 */
using Axis.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Video
{
    public class VideoControlViewModelParameters
    {
        public VideoControlViewModelParameters(Camera camera, StreamProfileQuality quality, string viewModeIdentifier, bool isViewModesLinked, bool hasPtzSupport = false, bool isInSplit = false, bool isInFullScreen = false, bool isInSequence = false)
        {
            // A null camera, or a null, empty or whitespace view mode identifier, is rejected
            // before any property is set.
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNullOrWhiteSpace(viewModeIdentifier);

            Camera = camera;
            HasPtzSupport = hasPtzSupport;
            Quality = quality;
            ViewModeIdentifier = viewModeIdentifier;
            IsViewModesLinked = isViewModesLinked;
            IsInSplit = isInSplit;
            IsInFullScreen = isInFullScreen;
            IsInSequence = isInSequence;
        }


        public Camera Camera { get; }
        public StreamProfileQuality Quality { get; }
        public string ViewModeIdentifier { get; }
        public bool IsViewModesLinked { get; }
        public bool HasPtzSupport { get; }
        public bool IsInSplit { get; }
        public bool IsInFullScreen { get; }
        public bool IsInSequence { get; }
    }
}
