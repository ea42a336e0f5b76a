using System.Windows;

namespace CameraCompanion.Common.UI.Progress
{
    /// <summary>
    /// Interaction logic for ErrorDialog.xaml.
    /// </summary>
    public partial class ErrorDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDialog"/> class.
        /// </summary>
        public ErrorDialog()
        {
            // Builds the window from its XAML; the window lists the cameras that failed.
            InitializeComponent();
        }
    }
}
