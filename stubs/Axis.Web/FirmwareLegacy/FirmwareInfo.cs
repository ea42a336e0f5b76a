// Stand-in for the maker's firmware web-service library (legacy API): one firmware release and
// where its file is (a download address or a local path).
namespace Axis.Web.FirmwareLegacy
{
    public class FirmwareInfo
    {
        public FirmwareInfo(string version, string downloadFirmwarePath)
        {
            Version = new FirmwareVersion(version);
            DownloadFirmwarePath = downloadFirmwarePath;
        }

        public FirmwareVersion Version { get; }

        public string DownloadFirmwarePath { get; }

        public override string ToString() => $"{Version} ({DownloadFirmwarePath})";
    }
}
