/*
 * Base for install results: subclasses supply the file name, and support defaults to true unless
 * the constructor is told otherwise.
 */
namespace CameraCompanion.Devices.Applications
{
    public abstract class AcapInstallInfo
    {
        protected AcapInstallInfo(bool isAcapSupported = true)
        {
            this.IsAcapSupported = isAcapSupported;
        }

        internal abstract string FileName { get; }

        internal bool IsAcapSupported { get; }
    }
}
