/*
 * Puts clearing WPF keyboard focus behind a single method.
 */
namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IWpfKeyboard
    {
        void ClearFocus();
    }
}
