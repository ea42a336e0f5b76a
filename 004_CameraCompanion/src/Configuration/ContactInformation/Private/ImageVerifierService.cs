/*
 * Decides whether a file is a loadable image by decoding it with WPF's BitmapImage. It returns
 * true only when the path is non-empty, the file exists and decoding raises none of the caught
 * exceptions. Access, IO and format errors are logged and give false.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Axis.Core.Logging;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    internal class ImageVerifierService : IImageVerifierService
    {
        public bool IsImageFile(string filePath)
        {
            try
            {
                if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    // The file is copied into memory and its stream is closed before decoding, so
                    // the decoder does not hold the file open.
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (Stream stream = File.OpenRead(filePath))
                        {
                            stream.CopyTo(memoryStream);
                            memoryStream.Position = 0;
                        }
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.CacheOption = BitmapCacheOption.None;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                    }

                    return true;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Error("Could not validate image: {0}", ex);
            }
            catch (IOException ex)
            {
                Log.Error("Could not validate image: {0}", ex);
            }
            catch (FileFormatException ex)
            {
                Log.Error("The file was not a valid image: {0}", ex);
            }
            catch (NotSupportedException ex)
            {
                Log.Error("The file was not a valid image: {0}", ex);
            }

            // Also reached without logging when the path is empty or the file does not exist;
            // exception types other than the four caught ones propagate.
            return false;
        }
    }
}
