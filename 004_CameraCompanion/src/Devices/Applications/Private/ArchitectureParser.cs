namespace CameraCompanion.Devices.Applications.Private
{
	using System;

	/// <summary>
	/// This class is responsible for parsing an Architecture from a string.
	/// </summary>
	internal class ArchitectureParser
	{
		/// <summary>
		/// Parses an <see cref="Architecture"/> from the given string.
		/// </summary>
		/// <param name="architecture">An architecture string to parse.</param>
		/// <returns>The parsed <see cref="Architecture"/>.</returns>
		public static Architecture Parse(string architecture)
		{
			// Matching is a substring test without regard to case, so strings like "ARMv7hf-linux"
			// are also recognised.
			if (string.IsNullOrEmpty(architecture))
			{
				return Architecture.Unknown;
			}
			else if (architecture.Contains(AcapConstants.ArmV6Architecture, StringComparison.OrdinalIgnoreCase))
			{
				return Architecture.ArmV6;
			}
			else if (architecture.Contains(AcapConstants.ArmV7HfArchitecture, StringComparison.OrdinalIgnoreCase))
			{
				return Architecture.ArmV7HF;
			}
			else if (architecture.Contains(AcapConstants.ArmV7Architecture, StringComparison.OrdinalIgnoreCase))
			{
				return Architecture.ArmV7;
			}
			else if (architecture.Contains(AcapConstants.MipsArchitecture, StringComparison.OrdinalIgnoreCase))
			{
				return Architecture.Mips;
			}
			else if (architecture.Contains(AcapConstants.CrisArchitecture, StringComparison.OrdinalIgnoreCase))
			{
				return Architecture.Cris;
			}

			return Architecture.Unknown;
		}
	}
}
