/*
 * WPF text block that shows Path shortened to fit TruncatedWidth. A change to either property
 * estimates how many characters fit, using the average character width of the full path in the
 * control's font. The Windows PathCompactPathEx routine then produces the shortened text.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JetBrains.Annotations;

namespace CameraCompanion.Devices.Firmware.Private
{
    internal class PathTruncatingTextBlock : TextBlock
    {
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(PathTruncatingTextBlock),
                new UIPropertyMetadata(string.Empty, OnPropertyChanged));

        public static readonly DependencyProperty TruncatedWidthProperty =
            DependencyProperty.Register("TruncatedWidth", typeof(double), typeof(PathTruncatingTextBlock),
                new UIPropertyMetadata(OnPropertyChanged));

        [CanBeNull]
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public double TruncatedWidth
        {
            get { return (double)GetValue(TruncatedWidthProperty); }
            set { SetValue(TruncatedWidthProperty, value); }
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (PathTruncatingTextBlock)d;

            // A null or empty Path leaves Text unchanged, so the measurement below never runs on
            // an empty string.
            if (!string.IsNullOrEmpty(textBlock.Path))
            {
                textBlock.Text = GetTruncatePath(textBlock.Path, textBlock.ConvertPathWidthToLength(textBlock.TruncatedWidth));
            }
        }

        private int ConvertPathWidthToLength(double truncatedWidth)
        {
            var pathLength = new FormattedText(
                Path,
                CultureInfo.CurrentCulture,
                FlowDirection,
                FontFamily.GetTypefaces().First(),
                FontSize,
                Foreground)
                .Width;

            // Scales the character count by width. For example, a 50-character path measuring 300
            // units, with TruncatedWidth 120, gives 50 / 300 * 120 = 20 characters.
            return (int)(Path.Length / pathLength * truncatedWidth);
        }

        private static string GetTruncatePath(string path, int length)
        {
            // A capacity of length plus one covers the character budget and a terminating null.
            var builder = new StringBuilder(length + 1);
            NativeMethods.PathCompactPathEx(builder, path, length, 0);
            return builder.ToString();
        }
    }
}
