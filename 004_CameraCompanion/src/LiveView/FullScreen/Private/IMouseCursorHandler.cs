/*
 * Declares internal cursor control: showing the cursor, and starting, stopping and querying a hide
 * timer.
 */
namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal interface IMouseCursorHandler
    {
        void ShowMouseCursor();
        void StartHideCursorTimer();
        void StopHideCursorTimer();
        bool IsTimerActive();
    }
}
