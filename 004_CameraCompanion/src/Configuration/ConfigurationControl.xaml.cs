/*
 * Code-behind for a user control whose only work is loading its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.Configuration
{
    /// <summary>
    ///     Interaction logic for ConfigurationControl.xaml
    /// </summary>
    public partial class ConfigurationControl : UserControl
    {
        public ConfigurationControl()
        {
            this.InitializeComponent();
        }
    }
}
