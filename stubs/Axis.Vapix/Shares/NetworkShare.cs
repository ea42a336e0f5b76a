// Stand-in for the maker's Axis.Vapix network share API: a network share known to a device.
namespace Axis.Vapix.Shares
{
    public partial class NetworkShare
    {
        public NetworkShare(string shareId, string niceName, string address, string shareName, string userName, string password, bool isBound, string diskId)
        {
            ShareId = shareId;
            NiceName = niceName;
            Address = address;
            ShareName = shareName;
            UserName = userName;
            Password = password;
            IsBound = isBound;
            DiskId = diskId;
        }

        public string ShareId { get; }

        public string NiceName { get; }

        public string Address { get; }

        public string ShareName { get; }

        public string UserName { get; }

        public string Password { get; }

        public bool IsBound { get; }

        /// <summary>The disk the share is bound to (NetworkShare), or null while unbound.</summary>
        public string DiskId { get; }

        public override string ToString() => $"{NiceName} (//{Address}/{ShareName})";
    }

    /// <summary>The outcome of a test of a share: whether the device could reach and write to it.</summary>
    public class NetworkShareTestResult
    {
        public NetworkShareTestResult(bool passed, string message)
        {
            Passed = passed;
            Message = message;
        }

        public bool Passed { get; }

        public string Message { get; }
    }
}
