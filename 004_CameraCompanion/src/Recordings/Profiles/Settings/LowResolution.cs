/*
 * Wraps an existing resolution so that it reports itself as low and never high. It copies the
 * width, height and native flag, and takes its text from the wrapped instance.
 */
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Recordings.Profiles.Settings
{
    internal class LowResolution : Resolution
    {
        private readonly Resolution resolution;

        public LowResolution(Resolution resolution)
            : base(resolution.Width, resolution.Height, resolution.IsNative)
        {
            this.resolution = resolution;
        }

        public override bool IsHigh => false;
        public override bool IsLow => true;

        public override string ToString()
        {
            return resolution.ToString();
        }

        /// <summary>
        /// A wrapped NamedResolution gets no aspect-ratio suffix; any other resolution keeps the
        /// base suffix.
        /// </summary>
        protected override string GetAspectRatioSuffix()
        {
            if (resolution is NamedResolution)
                return string.Empty;
            return base.GetAspectRatioSuffix();
        }
    }
}
