using System;

namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    /// <summary>
    /// Position, size and state of a window as kept in the user settings file.
    /// </summary>
    [Serializable]
    public class WindowPropertiesSerializable
    {
        public string State { get; set; }

        public double Height { get; set; } = double.NaN;

        public double Width { get; set; } = double.NaN;

        public double Left { get; set; } = double.NaN;

        public double Top { get; set; } = double.NaN;
    }
}
