/*
 * Lists vertical popup placements; Top is the default zero value.
 */
namespace CameraCompanion.Common.UI.Behaviors.PopupBehaviors
{
    public enum VerticalPlacement
    {
        Top,
        Bottom,
        Center,
    }
}
