/*
 * Code-behind for a menu item defined in XAML; the constructor only loads that markup.
 */
namespace CameraCompanion.Configuration.LanguageSelection
{
    using System.Windows.Controls;

    public partial class LanguageSelectionMenuItem : MenuItem
    {
        public LanguageSelectionMenuItem()
        {
            this.InitializeComponent();
        }
    }
}
