/*
 * Declares read access to the currently selected capture mode.
 */
namespace CameraCompanion.Devices.CaptureModes.Private
{
    internal interface ISelectedCaptureModeProvider
    {
        CaptureMode SelectedCaptureMode { get; }
    }
}
