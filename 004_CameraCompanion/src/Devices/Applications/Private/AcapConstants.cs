namespace CameraCompanion.Devices.Applications.Private
{
	/// <summary>
	/// Represents constants used in different contexts related to ACAP.
	/// </summary>
	internal class AcapConstants
	{
		/// <summary>
		/// Represents the armv6 architecture in a serialized acap json manifest.
		/// </summary>
		public const string ArmV6Architecture = "armv6";

		/// <summary>
		/// Represents the armv7 architecture in a serialized acap json manifest.
		/// </summary>
		public const string ArmV7Architecture = "armv7";

		/// <summary>
		/// Represents the armv7hf architecture in a serialized acap json manifest.
		/// </summary>
		public const string ArmV7HfArchitecture = "armv7hf";

		/// <summary>
		/// Represents the mips architecture in a serialized acap json manifest.
		/// </summary>
		public const string MipsArchitecture = "mips";

		/// <summary>
		/// Represents the cris architecture in a serialized acap json manifest.
		/// </summary>
		public const string CrisArchitecture = "cris";
	}
}
