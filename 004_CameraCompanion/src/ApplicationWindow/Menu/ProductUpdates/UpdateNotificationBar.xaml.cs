/*
 * Code-behind with no logic of its own; constructing the bar only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates
{
    /// <summary>
    /// Interaction logic for UpdateNotificationBar.xaml
    /// </summary>
    public partial class UpdateNotificationBar : UserControl
    {
        public UpdateNotificationBar()
        {
            InitializeComponent();
        }
    }
}
