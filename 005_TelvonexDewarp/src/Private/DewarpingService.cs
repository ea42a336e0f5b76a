/*
 * Passes dewarp settings to an IDewarpingTransform from AxisVideoTransformLib and reads its state
 * back. Initialize must be called with a transform before anything else. Until then the getters
 * return 0 or false, the IsDewarpEnabled and OutputFrameRate setters do nothing, and the Set
 * methods throw InvalidOperationException. Field of view is kept in radians on this side and in
 * degrees on the transform side.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Media.Media3D;
using AxisVideoTransformLib;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace Telvonex.Dewarp.Private
{
    internal class DewarpingService : IDewarpingService
    {
        private IDewarpingTransform dewarpingTransform;
		

		public double Pan
		{
			get { return IsInitialized ? dewarpingTransform.Pan : 0; }
		}

		
		public double Tilt
		{
			get { return IsInitialized ? dewarpingTransform.Tilt : 0; }
		}

		
		public double FieldOfView
		{
			// The transform stores field of view in degrees, so it is converted to radians here;
			// pan and tilt are returned without conversion.
			get { return IsInitialized ? DegToRad(dewarpingTransform.FieldOfView) : 0; }
		}


		public bool IsInitialized
		{
			get { return dewarpingTransform != null; }
		}


		public bool IsDewarpEnabled
		{
			get { return IsInitialized && !dewarpingTransform.Bypass; }
			set
			{
				// Bypass is only changed for view types 0 and 4; for any other view type the
				// assignment is ignored without a log entry.
				if (IsInitialized && IsSingleViewTypeBeingUsed())
				{
					dewarpingTransform.Bypass = !value;
					Log.Info("IsDewarpEnabled set to {0}", value);
				}
			}
		}


		public double OutputFrameRate
		{
			get { return IsInitialized ? dewarpingTransform.OutputFrameRate : 0; }
			set
			{
				if (IsInitialized)
				{
					dewarpingTransform.OutputFrameRate = value;
					Log.Debug("Output frame rate set to {0}", value);
				}
			}
		}

		
		public void Initialize(IDewarpingTransform newDewarpingTransform)
		{
			Parameter.RequiresNotNull(newDewarpingTransform, nameof(newDewarpingTransform));
			this.dewarpingTransform = newDewarpingTransform;
		}


		public void SetPTZPosition(double pan, double tilt, double fieldOfView)
		{
			if (!IsInitialized)
				throw new InvalidOperationException("Dewarping service has not been initialized.");

			// Only the field of view is converted to degrees; pan and tilt are passed on as given.
			dewarpingTransform.SetPTZPosition(pan, tilt, RadToDeg(fieldOfView), false);
			Log.Debug("PTZ position set to {0}, {1} and {2}.", pan, tilt, fieldOfView);
		}

		
		public void SetLensProfile(Vector3D lensProfile, int nativeImageHeight)
		{
			Parameter.Requires(nativeImageHeight > 0, "The native image height must be greater than 0.");

			if (!IsInitialized)
				throw new InvalidOperationException("Dewarping service has not been initialized.");

			// Scales the profile to the native image height, e.g. a Z of 540 with a native height
			// of 1080 becomes 0.5.
			var adjustedLensProfile = lensProfile / nativeImageHeight;

			dewarpingTransform.LensProfile = new[] {adjustedLensProfile.X, adjustedLensProfile.Y, adjustedLensProfile.Z};

			Log.Debug("Lens profile set to {0}.", lensProfile);
		}


		public void SetTiltOrientation(TiltOrientation tiltOrientation)
		{
			if (!IsInitialized)
				throw new InvalidOperationException("Dewarping service has not been initialized.");

			// Maps each orientation to the integer code the transform expects: Wall 1, Ceiling 2,
			// Desk 3.
			switch (tiltOrientation)
			{
				case TiltOrientation.Wall:
					dewarpingTransform.TiltOrientation = 1;
					break;
				
				case TiltOrientation.Ceiling:
					dewarpingTransform.TiltOrientation = 2;
					break;

				case TiltOrientation.Desk:
					dewarpingTransform.TiltOrientation = 3;
					break;

				case TiltOrientation.NotApplicable:
					// Returns without changing the transform's current orientation.
					Log.Warn("This service shouldn't be used if tilt orientation isn't applicable");
					return;

				default:
					throw new InvalidEnumArgumentException(nameof(tiltOrientation), (int)tiltOrientation, typeof(TiltOrientation));
			}

			Log.Debug("Tilt orientation set to {0}.", tiltOrientation);
		}


		/// <summary>
		/// With this attribute the catch block below can receive an AccessViolationException thrown
		/// by the transform; it is logged as fatal and rethrown, so the caller still gets it.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public void SetEffectLevel(double level)
		{
			Parameter.Requires(level >= 0 && level <= 1, "The effect level should be between 0 and 1.");

			if (!IsInitialized)
				throw new InvalidOperationException("Dewarping service has not been initialized.");

			try
			{
				dewarpingTransform.EffectLevel = level;
				
				Log.Debug("Effect level set to {0}", level);
				
			}
			catch (AccessViolationException exception)
			{
				Log.Fatal("AccessViolationException caught when setting effect level, {0}", exception);
				throw;
			}
		}

		public void ResetZoom()
		{
			// Goes through the IsDewarpEnabled setter, so it only takes effect when the service is
			// initialized and a single view type is in use.
			IsDewarpEnabled = false;
		}


		private static double DegToRad(double angle)
		{
			return (angle*Math.PI)/180;
		}


		private static double RadToDeg(double angle)
		{
			return (angle*180)/Math.PI;
		}


		private bool IsSingleViewTypeBeingUsed()
		{
			return dewarpingTransform.ViewType == 0 ||
				dewarpingTransform.ViewType == 4;
		}
	}
}
