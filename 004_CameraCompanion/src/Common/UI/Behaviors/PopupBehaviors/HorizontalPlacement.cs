/*
 * Lists horizontal popup placements; Left is the default zero value.
 */
namespace CameraCompanion.Common.UI.Behaviors.PopupBehaviors
{
    public enum HorizontalPlacement
    {
        Left,
        Right,
        Center,
    }
}
