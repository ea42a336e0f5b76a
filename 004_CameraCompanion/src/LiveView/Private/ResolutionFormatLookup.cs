namespace CameraCompanion.LiveView.Private
{
    using System.Windows;

    /// <summary>
    /// Reads the format from the aspect ratio alone: a corridor image is turned on its side (taller
    /// than wide, e.g. 1080x1920), a panorama is at least twice as wide as high (e.g. 1920x640).
    /// </summary>
    internal class ResolutionFormatLookup : IResolutionFormatLookup
    {
        private const double PanoramaMinimumRatio = 2;

        public bool IsCorridorOrPanorama(Size resolution)
        {
            // An unknown (empty) resolution is neither.
            if (resolution.Width <= 0 || resolution.Height <= 0)
            {
                return false;
            }

            return resolution.Height > resolution.Width || resolution.Width / resolution.Height >= PanoramaMinimumRatio;
        }
    }
}
