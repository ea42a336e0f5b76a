namespace CameraCompanion.LiveView.Joystick
{
    using System;

    /// <summary>
    /// Hold the joystick movement event args.
    /// </summary>
    public class JoystickMoveEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of <see cref="JoystickMoveEventArgs" />.
        /// </summary>
        /// <param name="x">Value of x axis for joystick.</param>
        /// <param name="y">Value of y axis for joystick.</param>
        /// <param name="z">Value of z axis for joystick.</param>
        public JoystickMoveEventArgs(int x, int y, int z)
        {
            // The raw axis values are stored as given; CameraJoystickService divides them by 10 to
            // get PTZ speeds.
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Gets the joystick x axis.
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        /// Gets the joystick y axis.
        /// </summary>
        public int Y { get; private set; }

        /// <summary>
        /// Gets the joystick z axis.
        /// </summary>
        public int Z { get; private set; }
    }
}
