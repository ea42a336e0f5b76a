/*
 * Code-behind for the configuration sheet view; its constructor only runs InitializeComponent to
 * load the XAML-defined content.
 */
using System.Windows.Controls;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    internal partial class ConfigurationSheetControl : UserControl
    {
        public ConfigurationSheetControl()
        {
            InitializeComponent();
        }
    }
}
