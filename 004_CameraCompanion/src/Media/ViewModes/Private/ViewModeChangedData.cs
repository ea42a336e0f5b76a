/*
 * An immutable mediator message reporting that the view mode of an area has changed, carrying the
 * camera, the area identifier and the new mode. The constructor rejects a null or whitespace area
 * identifier.
 */
namespace CameraCompanion.Media.ViewModes.Private
{
	using Axis.Core.Contracts;
	using CameraCompanion.Cameras;
	using global::Common.Mediating;

	internal class ViewModeChangedData : IMediatorData
	{
		public ViewModeChangedData(
			CameraId cameraId,
			string areaIdentifier,
			ViewMode newViewMode)
		{
			Parameter.RequiresNotNullOrWhiteSpace(areaIdentifier);

			this.CameraId = cameraId;
			this.AreaIdentifier = areaIdentifier;
			this.NewViewMode = newViewMode;
		}

		public CameraId CameraId { get; }

		public string AreaIdentifier { get; }

		public ViewMode NewViewMode { get; }
	}
}
