/*
 * An immutable bundle of constructor inputs for a view mode collection. The constructor requires a
 * dewarping transform, a non-blank area identifier and a change callback. It converts the dewarp
 * library's tilt orientation into the project's own TiltOrientation type once, at construction.
 */
namespace CameraCompanion.Media.ViewModes
{
	using System;
	using Axis.Core.Contracts;
	using AxisVideoTransformLib;
	using CameraCompanion.Cameras;
	using CameraCompanion.Devices.TiltOrientations;

	public class ViewModeCollectionViewModelParameters
	{
		public ViewModeCollectionViewModelParameters(
			CameraId cameraId,
			Telvonex.Dewarp.TiltOrientation tiltOrientation,
			IDewarpingTransform dewarpingTransform,
			bool linkedViewModeCollection,
			string areaIdentifier,
			Action actionOnViewModeChanged)
		{
			// Only these three arguments are validated; cameraId and linkedViewModeCollection are
			// stored as given.
			Parameter.RequiresNotNull(dewarpingTransform);
			Parameter.RequiresNotNullOrWhiteSpace(areaIdentifier);
			Parameter.RequiresNotNull(actionOnViewModeChanged);

			this.CameraId = cameraId;
			// The incoming tilt orientation is not kept; only its converted form is exposed.
			this.TiltOrientation = TiltOrientationConverter.Convert(tiltOrientation);
			this.LinkedViewModeCollection = linkedViewModeCollection;
			this.DewarpingTransform = dewarpingTransform;
			this.ActionOnViewModeChanged = actionOnViewModeChanged;
			this.AreaIdentifier = areaIdentifier;
		}

		public string AreaIdentifier { get; }

		public CameraId CameraId { get; }

		public TiltOrientation TiltOrientation { get; }

		public bool LinkedViewModeCollection { get; }

		public IDewarpingTransform DewarpingTransform { get; }

		public Action ActionOnViewModeChanged { get; }
	}
}
