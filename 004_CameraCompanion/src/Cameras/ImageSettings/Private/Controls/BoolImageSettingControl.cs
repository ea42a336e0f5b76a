using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CameraCompanion.Cameras.ImageSettings.Private.Controls
{
    /// <summary>
    /// A check box for a <see cref="BoolImageSettingViewModel"/> (its data context): the setting's
    /// name as label, its value as the check state.
    /// </summary>
    internal class BoolImageSettingControl : ImageSettingControl
    {
        public BoolImageSettingControl()
        {
            var checkBox = new CheckBox();
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding(nameof(BoolImageSettingViewModel.Name)));
            checkBox.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding(nameof(BoolImageSettingViewModel.Value)) { Mode = BindingMode.TwoWay });
            Content = checkBox;
        }
    }
}
