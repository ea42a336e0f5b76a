using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Handles dewarping the snapshot images.
    /// </summary>
    public class DewarpSnapshotHelper : IDewarpSnapshotHelper
    {
        private const int BytesPerPixel = 4;

        /// <summary>
        /// Creates a dewarped <see cref="System.Windows.Media.Imaging.BitmapSource"/>.
        /// </summary>
        /// <param name="dewarpData"><see cref="DewarpData"/> to use when dewarping.</param>
        /// <param name="bitmap">Bitmap to dewarp.</param>
        public async Task<BitmapSource> CreateDewarpedSnapshotAsync(DewarpData dewarpData, BitmapSource bitmap)
        {
            Parameter.RequiresNotNull(dewarpData, nameof(dewarpData));
            Parameter.RequiresNotNull(bitmap, nameof(bitmap));

            Log.Info("Start creating dewarped snapshot");

            // The factor is the snapshot height over the view height. For example, 2160 / 1080 = 2
            // scales the center and lens profile to full resolution.
            dewarpData = dewarpData.GetScaledDewarpData(bitmap.PixelHeight / dewarpData.ImageSize.Height);
            var dewarpedFrame = await SoftwareDewarpService.DewarpImageInSoftwareAsync(ImageToByte(bitmap), bitmap.PixelWidth, bitmap.PixelHeight, dewarpData);

            // Pbgra32 matches the 4-bytes-per-pixel layout the software path produces.
            var dewarpedSnapshot = new WriteableBitmap(bitmap.PixelWidth, bitmap.PixelHeight, 96, 96, PixelFormats.Pbgra32, null);
            // The stride is 4 bytes per pixel across one full row.
            dewarpedSnapshot.WritePixels(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), dewarpedFrame, BytesPerPixel * bitmap.PixelWidth, 0);
            // Freezing makes the bitmap usable from threads other than the one that created it.
            dewarpedSnapshot.Freeze();

            Log.Info("Dewarped snapshot created");

            return dewarpedSnapshot;
        }

        private static byte[] ImageToByte(BitmapSource imageSource)
        {
            // The buffer is sized for 4 bytes per pixel; sources with another pixel size are
            // converted to a 4-bytes-per-pixel format first.
            if (imageSource.Format.BitsPerPixel != 32)
            {
                imageSource = new FormatConvertedBitmap(imageSource, PixelFormats.Bgra32, null, 0);
            }

            var pixels = new byte[imageSource.PixelWidth * imageSource.PixelHeight * BytesPerPixel];

            imageSource.CopyPixels(pixels, BytesPerPixel * imageSource.PixelWidth, 0);

            return pixels;
        }
    }
}
