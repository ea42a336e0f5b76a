/*
 * Creates high and low frame rate view models from a current rate; only the high one also takes
 * isSultanDevice.
 */
namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal interface IFrameRateViewModelFactory
    {
        IFrameRateViewModel CreateHighFrameRateViewModel(int currentFrameRate, bool isSultanDevice);
        IFrameRateViewModel CreateLowFrameRateViewModel(int currentFrameRate);
    }
}
