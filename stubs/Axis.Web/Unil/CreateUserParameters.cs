// Stand-in for the maker's Axis.Web cloud-user library: what a device's cloud user is made from.
namespace Axis.Web.Unil
{
    using System.Collections.Generic;
    using Axis.Web.DeviceSignalChannel;

    public class CreateUserParameters
    {
        public CreateUserParameters(DeviceSerialNumber serialNumber, IEnumerable<byte> signature, string password, string salt)
        {
            SerialNumber = serialNumber;
            Signature = signature;
            Password = password;
            Salt = salt;
        }

        public DeviceSerialNumber SerialNumber { get; }

        public IEnumerable<byte> Signature { get; }

        public string Password { get; }

        public string Salt { get; }
    }
}
