// Stand-in for the maker's Axis.Bits wrapper of Windows BITS: one file of a job.
namespace Axis.Bits
{
    public class BitsFileInfo
    {
        public BitsFileInfo(string remoteName, string localName)
        {
            RemoteName = remoteName;
            LocalName = localName;
        }

        public string RemoteName { get; }

        public string LocalName { get; }
    }
}
