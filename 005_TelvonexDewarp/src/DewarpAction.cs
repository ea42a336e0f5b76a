namespace Telvonex.Dewarp
{
    /// <summary>
    /// What a <see cref="DewarpKeyBinding"/> does to the dewarped view.
    /// </summary>
    public enum DewarpAction
    {
        ZoomIn,
        ZoomOut,
        Left,
        Right,
        Up,
        Down,
        ResetZoom,
    }
}
