/*
 * Code-behind for the export selection control. It loads its XAML layout, and its handler marks
 * RequestBringIntoView handled so the routed request stops bubbling to ancestors.
 */
namespace CameraCompanion.Recordings.Export
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class ExportSelectionControl : UserControl
    {
        public ExportSelectionControl()
        {
            this.InitializeComponent();
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
