/*
 * Decodes image bytes into a frozen WPF BitmapImage, scaled to decodePixelHeight only when maximum
 * quality is not requested.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace CameraCompanion.Recordings.Investigation.Private
{
  internal class BitmapLoader : IBitmapLoader
  {
    public BitmapImage Load(byte[] image, bool useMaxQuality = true, int decodePixelHeight = 0)
    {
      MemoryStream memoryStream = null;
      try
      {
        memoryStream = new MemoryStream(image);
        var bitmapImage = new BitmapImage();

        bitmapImage.BeginInit();

        if (useMaxQuality == false)
        {
          bitmapImage.DecodePixelHeight = decodePixelHeight;
        }

        bitmapImage.StreamSource = memoryStream;
        bitmapImage.EndInit();
        bitmapImage.Freeze();

        // Clearing the reference stops the finally block from closing the stream on success, so it
        // is closed only if decoding throws.
        memoryStream = null;

        return bitmapImage;
      }
      finally
      {
        memoryStream?.Close();
      }
    }
  }
}
