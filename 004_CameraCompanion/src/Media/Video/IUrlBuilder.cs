/*
 * Declares building of live URIs, and of playback URIs at a position, from an identifier.
 */
using System;

namespace CameraCompanion.Media.Video
{
    internal interface IUrlBuilder
    {
        Uri CreateLiveUrl(Guid identifier);

        Uri CreatePlaybackUrl(Guid identifier, TimeSpan position);
    }
}
