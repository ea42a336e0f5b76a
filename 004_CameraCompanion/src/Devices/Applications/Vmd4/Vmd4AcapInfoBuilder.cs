/*
 * Specializes AcapInfoBuilder: the overridden BuildAcapInfo turns an Architecture into install
 * info through Vmd4AcapInstallInfo.Create. The param client wrapper is passed straight to the
 * base.
 */
using CameraCompanion.Devices.Chipset;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.Devices.Applications.Vmd4
{
	internal class Vmd4AcapInfoBuilder : AcapInfoBuilder, IVmd4AcapInfoBuilder, IAcapInfoBuilder
	{
		public Vmd4AcapInfoBuilder (IParamClientWrapper paramClientWrapper)
			: base(paramClientWrapper)
		{
		}

		protected override AcapInstallInfo BuildAcapInfo (Architecture architecture)
		{
			return Vmd4AcapInstallInfo.Create (architecture);
		}
	}
}
