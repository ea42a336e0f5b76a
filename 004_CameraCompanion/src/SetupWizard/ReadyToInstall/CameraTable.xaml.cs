/*
 * Code-behind for the camera table. Each time its list view becomes visible, it re-fits the
 * auto-width columns, and it passes each row's data context to the view locator when that row
 * loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    internal partial class CameraTable
    {
        public CameraTable()
        {
            InitializeComponent();
        }

        private void ListView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                AutoSizeColumns((GridView)((ListView)sender).View);
            }
        }

        /// <summary>
        /// A row's address is looked up when the row first shows.
        /// </summary>
        private void OnRowLoaded(object sender, RoutedEventArgs e)
        {
            Axis.UI.Mvvm.ViewLocator.NotifyLoaded(((FrameworkElement)sender).DataContext);
        }

        private static void AutoSizeColumns(GridView gridView)
        {
            foreach (var column in gridView.Columns)
            {
                // Only auto-width (NaN) columns are touched. Pinning the width to its current
                // actual value and then setting it back to NaN makes WPF measure the column again
                // against its present content.
                if (double.IsNaN(column.Width))
                {
                    column.Width = column.ActualWidth;
                    column.Width = double.NaN;
                }
            }
        }
    }
}
