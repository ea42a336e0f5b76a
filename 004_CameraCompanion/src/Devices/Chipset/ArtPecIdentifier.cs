/*
 * Reports whether the device described by a VAPIX parameter collection has an ARTPEC-6
 * system-on-chip, judging from its architecture and SoC parameters together.
 */
using System.Collections.Specialized;
using SystemParams = Axis.Vapix.Parameters.Properties.System;

namespace CameraCompanion.Devices.Chipset
{
    internal static class ArtPecIdentifier
    {
        private const string Artpec6Identifier = "ARTPEC-6";

        public static bool IsArtPec6(NameValueCollection parameters)
        {
            var architecture = ArchitectureParser.Parse(parameters[SystemParams.Architecture]);
            var soc = parameters[SystemParams.Soc];

            // Only a hard-float ArmV7 architecture can qualify; every other architecture is false.
            if (architecture == Architecture.ArmV7Hf)
            {
                // Upper-casing makes the SoC match case-insensitive; a missing SoC parameter is
                // null and yields false.
                return soc?.ToUpperInvariant().Contains(Artpec6Identifier) ?? false;
            }

            return false;
        }
    }
}
