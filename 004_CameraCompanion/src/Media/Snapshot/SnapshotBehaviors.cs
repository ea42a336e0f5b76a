/*
 * Attached behavior that saves a rendered image of an element to a file. Setting TakeSnapshot to a
 * file path on a loaded, non-empty element renders the element to a bitmap and saves it as JPEG on
 * a background task. It then reports back through the element's DataContext when that implements
 * ISnapshotSubscriber, and a failed save shows an error message box instead.
 */
using Axis.Core.Logging;
using CameraCompanion.Properties;
using System.Threading.Tasks;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Media.Snapshot
{
    public static class SnapshotBehaviors
    {
        /// <summary>
        /// The value is the target file path. Because the callback fires only on changes, setting
        /// the same path twice in a row takes one snapshot.
        /// </summary>
        public static readonly DependencyProperty TakeSnapshotProperty =
          DependencyProperty.RegisterAttached("TakeSnapshot", typeof(string), typeof(SnapshotBehaviors), new PropertyMetadata(TakeSnapshotChanged));

        public static string GetTakeSnapshot(DependencyObject target) =>
            (string)target.GetValue(TakeSnapshotProperty);
        public static void SetTakeSnapshot(DependencyObject target, string value) =>
            target.SetValue(TakeSnapshotProperty, value);

        private static void TakeSnapshotChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var path = (string)e.NewValue;
            var element = (FrameworkElement)target;

            Log.Debug("TakeSnapshotChanged - Path: {0}, IsLoaded: {1}, ActualWidth: {2}, ActualHeight: {3}", path, element.IsLoaded, element.ActualWidth, element.ActualHeight );

            // A blank path, an unloaded element or a zero size is skipped, because there would be
            // nothing laid out to render.
            if (!string.IsNullOrWhiteSpace(path) && element.IsLoaded && element.ActualWidth > 0 && element.ActualHeight > 0)
            {
                TakeSnapshotAsync(element, path, new Point(96, 96)).FailOnFaulted();
            }
        }

        /// <summary>
        /// The pixel size scales the element's device-independent size by dpi/96 and rounds up: an
        /// element 640.5 wide gives 641 pixels at 96 dpi and 1281 at 192 dpi.
        /// </summary>
        private static async Task TakeSnapshotAsync(FrameworkElement element, string filePath, Point dpi)
        {
            // The element is rendered at the given DPI and saved by the snapshot file writer.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(element.ActualWidth * dpi.X / 96), (int)Math.Ceiling(element.ActualHeight * dpi.Y / 96), dpi.X, dpi.Y, PixelFormats.Pbgra32);
            bitmap.Render(element);
            // Freezing makes the bitmap usable from the writer's background thread.
            bitmap.Freeze();
            bool successfulSave = await new Private.SnapshotFileWriter().SaveSnapshotAsync(bitmap, filePath);

            // The await resumes on the captured context, so the DataContext read and any message
            // box run back on the thread that started the snapshot.
            ReportResult(successfulSave, element, filePath);
        }

        private static void ReportResult(bool successful, FrameworkElement element, string filePath)
        {
            // When the DataContext is not an ISnapshotSubscriber, nothing is reported, not even a
            // failure.
            if (element.DataContext is ISnapshotSubscriber presenter)
            {
                if (successful)
                    presenter.SnapshotCompleted(filePath);
                else
                    ShowSnapshotFailed();
            }
        }

        private static void ShowSnapshotFailed()
        {
            MessageBox.Show(Application.Current.MainWindow, Resources.CameraControl_SnapshotFailed, Resources.CameraControl_SnapshotTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
