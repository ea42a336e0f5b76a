namespace CameraCompanion.Devices.Applications.Vmd4
{
    /// <summary>
    /// Encapsulates Vmd4 ArmV7HF version .eap install data needed to upload .eap to device.
    /// </summary>
    internal class Vmd4ArmV7HfAcapInstallInfo : AcapInstallInfo
    {
        public Vmd4ArmV7HfAcapInstallInfo() : base(true)
        {
        }

        internal override string FileName => "AXIS_Video_Motion_Detection_4_1-0_armv7hf.eap";
    }
}
