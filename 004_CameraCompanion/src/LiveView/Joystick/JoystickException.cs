namespace CameraCompanion.LiveView.Joystick
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Signals that an communication error against joystick has occurred.
    /// </summary>
    [Serializable]
    public class JoystickException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JoystickException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that will be inner.</param>
        public JoystickException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JoystickException" /> class,
        /// using the specified <paramref name="info"/> and <paramref name="context"/>.
        /// </summary>
        /// <param name="info">Object that holds the information about thrown joystick exception.</param>
        /// <param name="context">Descibes the source and destination of the joystick exception.</param>
        protected JoystickException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
