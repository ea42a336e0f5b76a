namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    /// <summary>
    /// Position and size of one privacy mask in the camera's native pixels. Compared by value, so a
    /// mask moved back to where it was counts as unchanged.
    /// </summary>
    internal struct MaskPosition
    {
        public MaskPosition(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; }

        public int Y { get; }

        public int Width { get; }

        public int Height { get; }

        public override string ToString() => $"X={X}, Y={Y}, Width={Width}, Height={Height}";
    }
}
