/*
 * Lists message arrow placements. Bottom, not None, is the default zero value.
 */
namespace CameraCompanion.Common.UI.Controls.Messages
{
    public enum ArrowPlacement
    {
        Bottom,
        Left,
        Right,
        Top,
        None,
    }
}
