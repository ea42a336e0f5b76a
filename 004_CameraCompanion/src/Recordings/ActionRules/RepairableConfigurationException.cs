/*
 * Serializable exception carrying only an optional message and an optional inner exception.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    using System;

    [Serializable]
    public class RepairableConfigurationException : Exception
    {
        public RepairableConfigurationException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
} 
