using System.Windows;
using CameraCompanion.Cameras;

namespace CameraCompanion.LiveView.Private
{
    /// <summary>
    /// Service that lightly parses the format of resolution
    /// </summary>
    internal interface IResolutionFormatLookup
    {
        /// <summary>
        /// Yields whether the provided <paramref name="resolution"/>
        /// identifies a corridor view mode or a panoramic view.
        /// </summary>
        /// <param name="resolution">The resolution to check with.</param>
        /// <returns>True if the resolution identifies a corridor view mode, false otherwise.</returns>
        bool IsCorridorOrPanorama(Size resolution);
    }
}
