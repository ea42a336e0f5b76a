/*
 * Install info returned for architectures with no package; it passes false to the base
 * constructor.
 */
namespace CameraCompanion.Devices.Applications.Private
{
	internal class UnknownAcapInstallInfo : AcapInstallInfo
	{
		internal override string FileName { get; } = "Unknown acap.";

		public UnknownAcapInstallInfo() : base(false)
		{
		}
	}
}
