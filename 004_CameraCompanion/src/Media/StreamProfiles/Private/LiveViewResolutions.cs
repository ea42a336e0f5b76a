/*
 * Immutable pair of live view resolution strings, a main video resolution and an optional low
 * resolution, both fixed by a constructor and exposed read-only.
 */
namespace CameraCompanion.Media.StreamProfiles.Private
{
    /// <summary>
    /// Holds live view resolutions in video format (640x360).
    /// </summary>
    internal class LiveViewResolutions
    {
        /// <summary>
        /// Leaves LowResolution null, so readers must handle a missing low resolution.
        /// </summary>
        public LiveViewResolutions(string mainVideoResolution)
            : this(mainVideoResolution, null)
        {

        }

        public LiveViewResolutions(string mainVideoResolution, string lowResolution)
        {
            this.mainVideoResolution = mainVideoResolution;
            this.lowResolution = lowResolution;
        }

        public string MainVideoResolution { get { return this.mainVideoResolution; } }

        public string LowResolution { get { return this.lowResolution; } }

        private readonly string mainVideoResolution;
        private readonly string lowResolution;
    }
}
