/*
 * Internal exception carrying a required message and an optional inner exception.
 */
namespace CameraCompanion.Recordings.ActionRules
{
    using System;

    internal class UpgradeStreamProfilesAndActionRulesException : Exception
    {
        public UpgradeStreamProfilesAndActionRulesException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
} 
