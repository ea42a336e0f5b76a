namespace CameraCompanion.Common.UI.Controls
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// On/off switch: a toggle button whose IsChecked is the switch state.
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
    }
}
