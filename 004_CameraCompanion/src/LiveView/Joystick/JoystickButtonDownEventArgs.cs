namespace CameraCompanion.LiveView.Joystick
{
    using System;

    /// <summary>
    /// Holds the button index which was pressed on joystick.
    /// </summary>
    public class JoystickButtonDownEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JoystickButtonDownEventArgs" /> class.
        /// </summary>
        /// <param name="buttonIndex">Index of the joystick button.</param>
        public JoystickButtonDownEventArgs(int buttonIndex)
        {
            // The index starts at 0; CameraJoystickService treats indexes below its preset count
            // as PTZ presets.
            this.ButtonIndex = buttonIndex;
        }

        /// <summary>
        /// Gets the index of the joystick button in the joystick's array of buttons.
        /// </summary>
        /// 
        /// <value>
        /// the index of joystick button in array.
        /// </value>
        public int ButtonIndex { get; private set; }
    }
}
