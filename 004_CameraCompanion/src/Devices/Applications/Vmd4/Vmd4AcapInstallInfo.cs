/*
 * Describes the bundled video motion detection package for one CPU architecture and builds its
 * resource file name. The constructor is private, so Create is the only way in. Supported
 * architectures get an instance constructed with true; all others get an UnknownAcapInstallInfo.
 */
using System;
using System.Globalization;
using Axis.Core.Logging;
using CameraCompanion.Devices.Applications.Private;
using CameraCompanion.Devices.Chipset;

namespace CameraCompanion.Devices.Applications.Vmd4
{
	internal class Vmd4AcapInstallInfo : AcapInstallInfo
	{
		private static readonly Version BundledVersion = new Version (4, 2, 5);

		/// <summary>
		/// For ArmV7Hf with the bundled 4.2.5 this yields
		/// AXIS_Video_Motion_Detection_4_2-5_armv7hf.eap. AcapService opens the resource of that
		/// name for upload.
		/// </summary>
		internal override string FileName => string.Format (CultureInfo.InvariantCulture, "AXIS_Video_Motion_Detection_{0}_{1}-{2}_{3}.eap", BundledVersion.Major, BundledVersion.Minor, BundledVersion.Build, MakeStringFromArchitecture (Architecture));

		internal Architecture Architecture { get; private set; }

		private Vmd4AcapInstallInfo (Architecture architecture)
			: base(true)
		{
			Architecture = architecture;
		}

		public static AcapInstallInfo Create (Architecture architecture)
		{
			switch (architecture) {
				case Architecture.ArmV7:
				case Architecture.ArmV7Hf:
				case Architecture.Mips:
					return new Vmd4AcapInstallInfo (architecture);
				case Architecture.Unknown:
				case Architecture.Cris:
				// Cris, Unknown and any other value get no package. Only the three architectures
				// above reach MakeStringFromArchitecture, so Create never leads to its "unknown"
				// branch.
				default:
					return new UnknownAcapInstallInfo ();
			}
		}

		private static string MakeStringFromArchitecture (Architecture architecture)
		{
			switch (architecture) {
				case Architecture.ArmV7:
					return "armv7";
				case Architecture.ArmV7Hf:
					return "armv7hf";
				case Architecture.Mips:
					return "mipsisa32r2el";
				default:
					return "unknown";
			}
		}
	}
}
