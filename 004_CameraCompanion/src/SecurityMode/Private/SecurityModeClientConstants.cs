/*
 * Shared parameter names for the security-mode client. One list holds the three parameters read to
 * build HTTPS info; the other holds the single serial parameter read to probe whether a device
 * answers over HTTPS.
 */
using Axis.Vapix.Parameters;
using System.Collections.Generic;

namespace CameraCompanion.SecurityMode.Private
{
    internal class SecurityModeClientConstants
    {
        public const string Yes = "yes";
        public const string No = "no";
        public static readonly List<string> GetHttpsInfoParameters = new List<string>()
        {
            Axis.Vapix.Parameters.System.BoaPort,
            Axis.Vapix.Parameters.System.BoaGroupPolicy.admin,
            Axis.Vapix.Parameters.HTTPS.Port
        };

        public static readonly List<string> GetCheckSecurityModeParameters = new List<string>()
        {
            Axis.Vapix.Parameters.Properties.Serial.Serial,
        };
    }
}
