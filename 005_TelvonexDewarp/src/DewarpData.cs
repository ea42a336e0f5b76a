using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Holds data needed for dewarping.
    /// </summary>
    public class DewarpData
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="imageSize">The size of the image to dewarp.</param>
		/// <param name="pan">The pan position (in radians).</param>
		/// <param name="tilt">The tilt position (in radians).</param>
		/// <param name="fieldOfView">The field of view (in radians).</param>
		/// <param name="tiltOrientation">The orientation of the camera.</param>
		/// <param name="nativeImageHeight">The height of the native image that this data should be used on.</param>
		public DewarpData(Size imageSize, double pan, double tilt, double fieldOfView, TiltOrientation tiltOrientation, int nativeImageHeight, Vector3D lensProfile)
		{
			// The tangent is computed once here; both the shader and the software path use it
			// instead of the angle.
			TangentOfFieldOfView = Math.Tan(fieldOfView);
			FieldOfView = fieldOfView;
			LambdaOffset = GetLambdaOffset(tiltOrientation);
			RotationData = GetRotationData(pan, tilt, tiltOrientation);
		    ImageSize = imageSize;
            Pan = pan;
            Tilt = tilt;
            ImageCenter = new Point(imageSize.Width / 2, imageSize.Height / 2);
			// The lens profile is given in native-image pixels and is scaled to the presented
			// height. For example, 540 / 1080 = 0.5 halves every coefficient. Height is a double,
			// so this is floating division.
			var presentedImageToNativeImageRatio = imageSize.Height / nativeImageHeight;
			LensProfile = new Vector3D(lensProfile.X * presentedImageToNativeImageRatio, lensProfile.Y * presentedImageToNativeImageRatio, lensProfile.Z * presentedImageToNativeImageRatio);
		}


		/// <summary>
		/// Gets the size of the image.
		/// </summary>
		public Size ImageSize { get; private set; }

		/// <summary>
		/// Gets the pan value that is used in this dewarped data.
		/// </summary>
		public double Pan { get; }
		

		/// <summary>
		/// Gets the tilt value that is used in this dewarped data.
		/// </summary>
		public double Tilt { get; }
		

		/// <summary>
		/// Gets the calculated rotation data of the lens.
		/// </summary>
		public Vector3D RotationData { get; }
		

		/// <summary>
		/// Gets the center of the overview image.
		/// </summary>
		public Point ImageCenter { get; private set; }
		

		/// <summary>
		/// Gets the lambda offset.
		/// </summary>
		public double LambdaOffset { get; }
		

		/// <summary>
		/// Gets the field of view.
		/// </summary>
		public double FieldOfView { get; }


		/// <summary>
		/// Gets the tangent of the field of view.
		/// </summary>
		public double TangentOfFieldOfView { get; }
		

		/// <summary>
		/// Gets the lens profile data.
		/// </summary>
		/// <remarks>
		/// The lens profile were adjusted if the presented image is a scaled version of either the desired quality or the native image.
		/// </remarks>
        public Vector3D LensProfile { get; private set; }

		/// <summary>
		/// Creates a new <see cref="DewarpData"/> object with values adjusted to presented image from the native image.
		/// </summary>
		/// <param name="factor">The factor to scale values up with.</param>
		/// <returns>A scaled <see cref="DewarpData"/> object.</returns>
		public DewarpData GetScaledDewarpData(double factor)
		{
			// MemberwiseClone keeps pan, tilt, rotation and field of view; only the values
			// measured in pixels are rescaled below.
			var scaledDewarpData = (DewarpData) MemberwiseClone();
			scaledDewarpData.ImageSize = new Size(ImageSize.Width * factor, ImageSize.Height * factor);
			scaledDewarpData.ImageCenter = new Point(scaledDewarpData.ImageSize.Width / 2, scaledDewarpData.ImageSize.Height / 2);

			// A factor of 2 doubles every coefficient, so radii grow in step with the image size.
			scaledDewarpData.LensProfile = LensProfile*factor;
			
			return scaledDewarpData;
		}


		private static double DegToRad(double degree)
		{
			return Math.PI * degree / 180.0;
		}

        
	    /// <summary>
	    /// Pan and tilt are passed through DegToRad here. Each orientation places them on different
	    /// rotation axes.
	    /// </summary>
	    private static Vector3D GetRotationData(double pan, double tilt, TiltOrientation tiltOrientation)
        {
                switch (tiltOrientation)
                {
                    case TiltOrientation.Ceiling:
                        const int rotationAngleCeiling = 90;
                        // Ceiling adds 90° to both tilt and pan.
                        return new Vector3D(0, DegToRad(-(tilt + rotationAngleCeiling)), DegToRad(pan + rotationAngleCeiling));

                    case TiltOrientation.Desk:
                        const int rotationAngleDesk = -90;
                        // Desk uses -90° and reverses the sign of pan.
                        return new Vector3D(0, DegToRad(-(tilt + rotationAngleDesk)), DegToRad(-pan + rotationAngleDesk));

                    default:
                        // Wall uses only X (tilt) and Y (pan), with no Z rotation.
                        return new Vector3D(DegToRad(-tilt), DegToRad(pan), 0);
                }
        }

		private static double GetLambdaOffset(TiltOrientation tiltOrientation)
        {
            // Wall uses an offset of π; every other orientation, including NotApplicable, uses
            // π/2.
            return tiltOrientation != TiltOrientation.Wall ? Math.PI / 2 : Math.PI;
        }
    }
}
