/*
 * A resolution that displays as its name instead of "WxH"; equality and hashing still use width
 * and height only.
 */
namespace CameraCompanion.Media.StreamProfiles.Resolutions
{
    public class NamedResolution : Resolution
    {
        private readonly string resolutionName;

        public NamedResolution(int width, int height, string resolutionName)
            : base(width, height)
        {
            this.resolutionName = resolutionName;
        }

        public override string ToString()
        {
            return resolutionName;
        }
    }
}
