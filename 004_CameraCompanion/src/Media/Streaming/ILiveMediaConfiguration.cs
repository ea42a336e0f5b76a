using System.Collections.Generic;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Media.Streaming
{
    /// <summary>
    /// Information on for formal handling of live  streams being created.
    /// </summary>
    public interface ILiveMediaConfiguration
    {
        /// <summary>
        /// Route the stream via the provided stream profile.
        /// </summary>
        StreamProfile StreamProfile { get; }

        /// <summary>
        /// Get a dictionary of stream parameters to apply as part of a URL.
        /// </summary>
        /// <returns>The parameters of the URL being created.</returns>
        IDictionary<string, string> GetUrlStreamParameters(bool isTunnelDevice);
    }
}
