namespace CameraCompanion.LiveView.Joystick.JoystickDevice
{
    using System;

    /// <summary>
    /// The joystick attached to this machine: its axis movements and pressed buttons while monitored.
    /// </summary>
    internal interface IJoystick
    {
        event EventHandler<JoystickMoveEventArgs> JoystickMove;

        event EventHandler<JoystickButtonDownEventArgs> JoystickButtonDown;

        void StartMonitoring();

        void StopMonitoring();
    }
}
