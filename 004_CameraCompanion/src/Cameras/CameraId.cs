using System;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// Identity of a camera of the site (one video source of a device). Its text form is the GUID,
    /// which is how it is stored and handed to the cloud.
    /// </summary>
    public struct CameraId : IEquatable<CameraId>
    {
        public static readonly CameraId None = new CameraId(Guid.Empty);

        private readonly Guid id;

        public CameraId(Guid id)
        {
            this.id = id;
        }

        public static CameraId NewId() => new CameraId(Guid.NewGuid());

        public static bool operator ==(CameraId left, CameraId right) => left.Equals(right);

        public static bool operator !=(CameraId left, CameraId right) => !left.Equals(right);

        public bool Equals(CameraId other) => id == other.id;

        public override bool Equals(object obj) => obj is CameraId other && Equals(other);

        public override int GetHashCode() => id.GetHashCode();

        public override string ToString() => id.ToString();
    }
}
