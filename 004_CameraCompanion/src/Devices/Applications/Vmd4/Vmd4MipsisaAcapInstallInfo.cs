namespace CameraCompanion.Devices.Applications.Vmd4
{
    /// <summary>
    /// Encapsulates Vmd4 Mipsisa version .eap install data needed to upload .eap to device.
    /// </summary>
    internal class Vmd4MipsisaAcapInstallInfo : AcapInstallInfo
    {
        public Vmd4MipsisaAcapInstallInfo() : base(true)
        {
        }

        internal override string FileName => "AXIS_Video_Motion_Detection_4_1-0_mipsisa32r2el.eap";
    }
}
