using System.Windows;

namespace CameraCompanion.Common.UI.Progress
{
    /// <summary>
    /// Interaction logic for ErrorDialogExtended.xaml.
    /// </summary>
    public partial class ErrorDialogExtended : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDialogExtended"/> class.
        /// </summary>
        public ErrorDialogExtended()
        {
            // Builds the window from its XAML; the window shows failed devices grouped by device
            // type.
            InitializeComponent();
        }
    }
}
