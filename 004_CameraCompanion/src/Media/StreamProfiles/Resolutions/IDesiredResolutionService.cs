using System.Collections.Generic;

namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    /// <summary>
    /// Service contains different methods to calculate the most appropriate resolution the camera should be able to offer
    /// based on the resolutions a given camera offers compared to a some 
    /// desired resolutions.
    /// </summary>
    public interface IDesiredResolutionService
    {
        /// <summary>
        /// Picks the camera resolution that best fits the target; Unknown means the aspect ratio is
        /// left out of the choice.
        /// </summary>
        Resolution CalculateBestResolution(IEnumerable<Resolution> cameraResolutions, Resolution targetResolution,
            AspectRatio desiredAspectRatio = AspectRatio.Unknown);
    }
}
