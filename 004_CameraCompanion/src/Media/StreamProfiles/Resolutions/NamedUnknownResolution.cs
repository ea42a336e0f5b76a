/*
 * Named 0x0 resolution: Unknown aspect ratio, neither high nor low.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public class NamedUnknownResolution : NamedResolution
    {
        public NamedUnknownResolution(string resolutionName)
            : base(0, 0, resolutionName)
        {
        }
    }
}
