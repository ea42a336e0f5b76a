using System;

namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    /// <summary>
    /// Saved state, size and position of a window, kept in the user settings. NaN lets WPF choose.
    /// </summary>
    [Serializable]
    public class WindowPropertiesSerializable
    {
        public string State { get; set; } = "Normal";

        public double Height { get; set; } = double.NaN;

        public double Width { get; set; } = double.NaN;

        public double Left { get; set; } = double.NaN;

        public double Top { get; set; } = double.NaN;
    }
}
