namespace CameraCompanion.Devices.CaptureModes
{
    /// <summary>
    /// One sensor capture mode a camera offers: the parameter value the camera takes and the
    /// name it shows for it. Two modes are the same when their values are.
    /// </summary>
    internal class CaptureMode
    {
        public CaptureMode(string value, string name)
        {
            Value = value;
            Name = name;
        }

        public string Value { get; }

        public string Name { get; }

        public override bool Equals(object obj) => obj is CaptureMode other && other.Value == Value;

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}
