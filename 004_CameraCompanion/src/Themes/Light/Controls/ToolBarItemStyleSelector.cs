using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CameraCompanion.Themes.Light.Controls
{
    /// <summary>
    /// Used to pick the correct style for Tool bar items depending on its type.
    /// RepeatButton should have a different style than Buttons (and others).
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ToolBarItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Set from XAML; if left null, repeat buttons fall back to the default selection.
        /// </summary>
        public Style RepeatButtonStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            // The container, not the item, decides the style, because tool bar items are often the
            // controls themselves.
            var repeatButton = container as RepeatButton;
            var selectedStyle = repeatButton != null ? this.RepeatButtonStyle : null;

            // Non-repeat buttons, and repeat buttons without a style set, get the base result.
            return selectedStyle ?? base.SelectStyle(item, container);
        }
    }
}
