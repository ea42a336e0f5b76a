/*
 * Converts date format strings to and from the camera's format.
 */
namespace CameraCompanion.Media.VideoOverlay.Private
{
    internal interface IDateFormatConverter
    {
		string ToCameraFormat(string dateFormat);

		string FromCameraFormat(string dateFormat);
    }
}
