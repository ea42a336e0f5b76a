/*
 * Paths for the IR cut filter and the night threshold, each in a fixed-camera and a PTZ-camera
 * variant, all keyed by image source.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.DayAndNight
{
    internal interface IDayAndNightParameterPaths : IImageSettingsParameterPaths
    {
        string GetFixedCamerasIrCutFilterParameterPath(ImageSourceIndex imageSourceIndex);
        string GetPtzCamerasIrCutFilterParameterPath(ImageSourceIndex imageSourceIndex);
        string GetFixedCamerasNightThresholdParameterPath(ImageSourceIndex imageSourceIndex);
        string GetPtzCamerasNightThresholdParameterPath(ImageSourceIndex imageSourceIndex);
    }
}
