/*
 * Maps a free-form architecture text from a device's VAPIX parameters to an Architecture value. It
 * runs case-insensitive substring tests in a fixed order, the first match wins, and anything
 * unmatched is Unknown.
 */
using System;

namespace CameraCompanion.Devices.Chipset
{
    internal class ArchitectureParser
    {
        /// <summary>
        /// Get architecture based on VAPIX string 'Architecture'.
        /// </summary>
        public static Architecture Parse(string architecture)
        {
            // A missing or empty value gives Unknown instead of throwing, so callers can pass a
            // parameter lookup that found nothing straight in.
            if (string.IsNullOrEmpty(architecture))
            {
                return Architecture.Unknown;
            }

            // nameof yields the enum member name, so this searches for the text "ArmV5Tejl" in any
            // letter case.
            if (architecture.Contains(nameof(Architecture.ArmV5Tejl), StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.ArmV5Tejl;
            }

            if (architecture.Contains(nameof(Architecture.ArmV6), StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.ArmV6;
            }

            // This must come before the ArmV7 test, because "armv7hf" also contains "armv7";
            // swapping them would report hard-float devices as plain ArmV7.
            if (architecture.Contains("ArmV7hf", StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.ArmV7Hf;
            }

            if (architecture.Contains(nameof(Architecture.ArmV7), StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.ArmV7;
            }

            // The 64-bit text "aarch64" does not match any enum name, so it is mapped explicitly
            // to ArmV8.
            if (architecture.Contains("aarch64", StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.ArmV8;
            }

            if (architecture.Contains(nameof(Architecture.Mips), StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.Mips;
            }

            if (architecture.Contains(nameof(Architecture.Cris), StringComparison.OrdinalIgnoreCase))
            {
                return Architecture.Cris;
            }

            return Architecture.Unknown;
        }
    }
}
