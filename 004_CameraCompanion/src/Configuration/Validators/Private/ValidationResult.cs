/*
 * Pairs a validation priority with an optional camera error; a null error means the check passed.
 */
using Axis.Core.Logging;
using CameraCompanion.Cameras.ErrorStatus;

namespace CameraCompanion.Configuration.Validators.Private
{
    internal class ValidationResult
    {
        internal ValidationResult(Priority priority)
            : this(priority, null)
        {
        }

        internal ValidationResult(Priority priority, ICameraError error)
        {
            Priority = priority;
            Error = error;
        }

        public Priority Priority { get; }

        /// <summary>
        /// Derived from Error alone; Priority has no bearing on it.
        /// </summary>
        public bool IsOk => Error == null;

        public ICameraError Error { get; }
    }
}
