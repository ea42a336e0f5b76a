using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding.Private
{
    /// <summary>
    /// Encodes a decoded YUY2 picture (two pixels in four bytes: Y0 U Y1 V) as JPEG, converting it to
    /// RGB with the BT.601 video-range formulas.
    /// </summary>
    internal class JpegEncoder : IJpegEncoder
    {
        public byte[] Encode(IntPtr buffer, int bufferLength, int imageWidth, int imageHeight)
        {
            var source = new byte[Math.Min(bufferLength, imageWidth * imageHeight * 2)];
            Marshal.Copy(buffer, source, 0, source.Length);

            using (var bitmap = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                var row = new byte[data.Stride];
                for (var y = 0; y < imageHeight; y++)
                {
                    for (var x = 0; x < imageWidth; x += 2)
                    {
                        var at = (y * imageWidth + x) * 2;
                        if (at + 3 >= source.Length)
                        {
                            break;
                        }

                        int u = source[at + 1] - 128, v = source[at + 3] - 128;
                        SetPixel(row, x, source[at], u, v);
                        if (x + 1 < imageWidth)
                        {
                            SetPixel(row, x + 1, source[at + 2], u, v);
                        }
                    }

                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }

                bitmap.UnlockBits(data);
                using (var jpeg = new MemoryStream())
                {
                    bitmap.Save(jpeg, ImageFormat.Jpeg);
                    return jpeg.ToArray();
                }
            }
        }

        /// <summary>
        /// Writes one pixel in the bitmap's blue, green, red order.
        /// </summary>
        private static void SetPixel(byte[] row, int x, byte luma, int u, int v)
        {
            var c = 298 * (luma - 16);
            row[x * 3] = Clamp((c + 516 * u + 128) >> 8);
            row[x * 3 + 1] = Clamp((c - 100 * u - 208 * v + 128) >> 8);
            row[x * 3 + 2] = Clamp((c + 409 * v + 128) >> 8);
        }

        private static byte Clamp(int value) => (byte)Math.Max(0, Math.Min(255, value));
    }
}
