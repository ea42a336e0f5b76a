/*
 * Dewarps a 4-bytes-per-pixel image on the CPU and returns a new buffer of the same size. For each
 * output pixel it turns the offset from the image center into a viewing direction (polar angle
 * theta, azimuth lambda), rotates that direction by the pan and tilt held in
 * DewarpData.RotationData, and maps the result through the lens profile polynomial to a source
 * pixel. Pixels whose source falls outside the image are filled with the BlackPixel bytes. The
 * work runs on the thread pool, with rows processed in parallel.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Software dewarp for images.
    /// </summary>
    static internal class SoftwareDewarpService
    {
        /// <summary>
        /// Bytes per pixel; both the input and the output buffers use this row-major layout with no
        /// row padding.
        /// </summary>
        private const int Bpp = 4;
        private static readonly byte[] BlackPixel = new byte[] { 0, 0, 0, 1 };

        /// <summary>
        /// Dewarp the bitmap that is provided.
        /// </summary>
		/// <param name="bitmapToDewarp">The image to dewarp as a byte array.</param>
		/// <param name="pixelWidth">The pixel width of the bitmap.</param>
		/// <param name="pixelHeight">The pixel height of the bitmap.</param>
        /// <param name="dewarpData">The <see cref="DewarpData"/> to use when dewarping the image.</param>
		public static Task<byte[]> DewarpImageInSoftwareAsync(byte[] bitmapToDewarp, int pixelWidth, int pixelHeight, DewarpData dewarpData)
        {
            Parameter.RequiresNotNull(dewarpData, nameof(dewarpData));

            return Task.Run(() =>
            {
                Log.Info("Start dewarp an image in software");

                // The output has the same size as the input, pixelWidth * pixelHeight * 4 bytes.
                byte[] dewarpedBitmap = new byte[pixelHeight * (pixelWidth * Bpp)];

                // Each row writes only its own part of the output and only reads the input, so the
                // parallel rows need no locking.
                Parallel.For(0, pixelHeight, y =>
                {
                    for (var x = 0; x < pixelWidth; x++)
                    {
                        var dewarpPoint = GetDewarpedPoint(x, y, dewarpData);

                        var xyPixelArrayPosition = (pixelWidth * y + x) * Bpp;

                        
                        if (dewarpPoint != null)
                        {
                            // The source position is truncated to whole pixels, so this is
                            // nearest-pixel sampling without interpolation.
                            var dewarpXYPixelArrayPosition = ((int)dewarpPoint.Value.Y * pixelWidth + (int)dewarpPoint.Value.X) * Bpp;

                            Buffer.BlockCopy(bitmapToDewarp, dewarpXYPixelArrayPosition, dewarpedBitmap, xyPixelArrayPosition, Bpp);
                        }
                        else
                        {
                            Buffer.BlockCopy(BlackPixel, 0, dewarpedBitmap, xyPixelArrayPosition, Bpp);
                        }
                    }
                });

                Log.Info("Finished dewarping image in software");

                return dewarpedBitmap;
            }
            );
        }

        /// <summary>
        /// Cubic in theta with no constant term, so theta 0 maps to radius 0 at the image center.
        /// Example: a profile of (0, 0, 300) and theta 0.5 give a radius of 150 pixels.
        /// </summary>
        private static double GetLensRadiusProfile(double theta, DewarpData dewarpData)
        {
            double theta2 = theta * theta;
            double theta3 = theta * theta2;

            return dewarpData.LensProfile.X * theta3 + dewarpData.LensProfile.Y * theta2 + dewarpData.LensProfile.Z * theta;
        }

        #region GetDewarpedPoint
        private static Point? GetDewarpedPoint(int x, int y, DewarpData dewarpData)
		{
            // Offsets use DewarpData.ImageSize, while array indexes use pixelWidth and
            // pixelHeight, so ImageSize must match the bitmap's pixel size for positions to line
            // up.
            var separationFromCenter = new Point(x - dewarpData.ImageSize.Width * 0.5, y - dewarpData.ImageSize.Height * 0.5);
            var theta = CalculateTheta(separationFromCenter, dewarpData);
            // X is negated before Atan2, and the result is subtracted from the
            // orientation-dependent LambdaOffset.
            var lambda = dewarpData.LambdaOffset - Math.Atan2(separationFromCenter.Y, -separationFromCenter.X);

            var rotation = CalculateRotation(theta, lambda, dewarpData);
            var rotatedTheta = rotation.X;
            lambda = rotation.Y;

            var lensRadiusProfile = GetLensRadiusProfile(rotatedTheta, dewarpData);
            
            // Converts polar coordinates (radius, lambda) around ImageCenter into source pixel
            // coordinates.
            var dewarpX = (int) (dewarpData.ImageCenter.X + lensRadiusProfile * Math.Cos(lambda));
            var dewarpY = (int) (dewarpData.ImageCenter.Y + lensRadiusProfile*Math.Sin(lambda));

            // Any source point outside the image returns null, and the caller paints that pixel
            // with BlackPixel.
            if (dewarpX >= dewarpData.ImageSize.Width || dewarpY >= dewarpData.ImageSize.Height || dewarpX < 0 || dewarpY < 0)
                return null;

            return new Point(dewarpX, dewarpY);
        }

		
        private static double CalculateTheta(Point sep, DewarpData dewarpData)
        {
            var sepTimesSep = new Point(sep.X*sep.X, sep.Y*sep.Y);
            // Example: with a height of 480 and a TangentOfFieldOfView of 1, a pixel 240 px from
            // the center gives atan(240 / 240 * 1) = π/4, and the center itself gives 0.
            return Math.Atan(Math.Sqrt(sepTimesSep.X + sepTimesSep.Y) / (dewarpData.ImageSize.Height * 0.5) * dewarpData.TangentOfFieldOfView);
        }

		
        private static Point CalculateRotation(double theta, double lambda, DewarpData dewarpData)
        {
            // Turns (theta, lambda) into a unit direction vector so the rotations can be applied
            // as plain matrix steps.
            var x = Math.Sin(theta) * Math.Cos(lambda);
            var y = Math.Sin(theta) * Math.Sin(lambda);
            var z = Math.Cos(theta);

            // Rotates about the x axis by RotationData.X (only y and z change); the step is
            // skipped when the angle is 0.
            if (dewarpData.RotationData.X != 0)
            {
                var yTemp = y * Math.Cos(dewarpData.RotationData.X) + z * Math.Sin(dewarpData.RotationData.X);
                var zTemp = z * Math.Cos(dewarpData.RotationData.X) - y * Math.Sin(dewarpData.RotationData.X);
                y = yTemp;
                z = zTemp;
            }

            // Rotates about the y axis by RotationData.Y (only x and z change).
            if (dewarpData.RotationData.Y != 0)
            {
                var xTemp = x * Math.Cos(dewarpData.RotationData.Y) + z * Math.Sin(dewarpData.RotationData.Y);
                var zTemp = z * Math.Cos(dewarpData.RotationData.Y) - x * Math.Sin(dewarpData.RotationData.Y);
                x = xTemp;
                z = zTemp;
            }

            // Converts the vector back to a polar angle and azimuth; the Z rotation is applied by
            // simply adding it to the azimuth.
            return new Point(Math.Acos(z), Math.Atan2(y, x) + dewarpData.RotationData.Z);
        }
        #endregion GetDewarpedPoint
        }
}
