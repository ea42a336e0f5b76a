/*
 * Code-behind for the configuration error dialog; it only loads its XAML.
 */
using System.Windows;

namespace CameraCompanion.Configuration.Private.Cameras.Private
{
    internal partial class ConfigurationErrorDialog
    {
        #region Constructor

        public ConfigurationErrorDialog()
        {
            InitializeComponent();
        }

        #endregion
    }
}
