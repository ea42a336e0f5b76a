namespace CameraCompanion.Media.Status.Private
{
    /// <summary>
    /// Marker status: a recording exists but streaming it is not allowed; GetIsShowingVideo treats
    /// it as hiding the video.
    /// </summary>
    internal class RecordingAvailableNoStreamingAllowedStatus : CameraStatusBase
    {
    }
}
