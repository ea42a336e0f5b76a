/*
 * Parameter paths of the exposure settings, all keyed by image source: flicker control, blur-noise
 * trade-off, maximum shutter and gain, exposure level, wide dynamic range, and dynamic contrast as
 * an enable flag plus a level.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.Exposure
{
    internal interface IExposureParameterPaths : IImageSettingsParameterPaths
    {
        string GetFlickerControlParameterPath(ImageSourceIndex imageSourceIndex);
        string GetBlurNoisTradeOffParameterPath(ImageSourceIndex imageSourceIndex);
        string GetMaxShutterParameterPath(ImageSourceIndex imageSourceIndex);
        string GetMaxGainParameterPath(ImageSourceIndex imageSourceIndex);
        string GetExposureLevelParameterPath(ImageSourceIndex imageSourceIndex);
        string GetWideDynamicRangeParameterPath(ImageSourceIndex imageSourceIndex);
        string GetDynamicContrastEnabledParameterPath(ImageSourceIndex imageSourceIndex);
        string GetDynamicContrastLevelParameterPath(ImageSourceIndex imageSourceIndex);
    }
}
