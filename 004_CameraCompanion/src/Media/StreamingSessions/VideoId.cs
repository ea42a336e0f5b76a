using System;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// Identifies one video view, so data rates reported by its stream reach the view models
    /// showing figures for that view only.
    /// </summary>
    public sealed class VideoId : IEquatable<VideoId>
    {
        private readonly Guid id;

        private VideoId(Guid id)
        {
            this.id = id;
        }

        public static VideoId New() => new VideoId(Guid.NewGuid());

        public bool Equals(VideoId other) => other != null && id == other.id;

        public override bool Equals(object obj) => Equals(obj as VideoId);

        public override int GetHashCode() => id.GetHashCode();

        public override string ToString() => id.ToString();
    }
}
