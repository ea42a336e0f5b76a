using System.Windows.Input;

namespace CameraCompanion.Devices.Https
{
    internal partial class CertificateSelectorDialog
    {
        public CertificateSelectorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Swallows Alt+F4 and Escape so the dialog can only be closed with OK and a selection is
        /// always returned.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Note: Need to disable ALT+F4 as this may close the app abruptly
            if (e.Key == Key.System && e.SystemKey == Key.F4 ||
                e.SystemKey == Key.Escape)
            {
                e.Handled = true;
            }
        }
    }
}
