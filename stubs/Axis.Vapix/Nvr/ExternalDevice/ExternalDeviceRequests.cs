// Stand-in for the maker's Axis.Vapix recorder external device API (version 2): request bodies and their options.
namespace Axis.Vapix.Nvr.ExternalDevice
{
    public enum RtpProtocol
    {
        Udp,
        Tcp,
    }

    public enum CertificateValidation
    {
        Validate,
        AcceptAll,
    }

    public class UpdateExternalDeviceRequest
    {
        public UpdateExternalDeviceRequest(string id, string name, string description = null, string address = null, string userName = null, string password = null)
        {
            Id = id;
            Name = name;
            Description = description;
            Address = address;
            UserName = userName;
            Password = password;
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public string Address { get; }

        public string UserName { get; }

        public string Password { get; }
    }

    public class CreateExternalDeviceRequest : UpdateExternalDeviceRequest
    {
        public CreateExternalDeviceRequest(string id, string name, string description, string address, string userName, string password, RtpProtocol rtpProtocol, CertificateValidation certificateValidation, int disableRtspKeepAlive)
            : base(id, name, description, address, userName, password)
        {
            RtpProtocol = rtpProtocol;
            CertificateValidation = certificateValidation;
            DisableRtspKeepAlive = disableRtspKeepAlive;
        }

        public RtpProtocol RtpProtocol { get; }

        public CertificateValidation CertificateValidation { get; }

        public int DisableRtspKeepAlive { get; }
    }

    public class ListedExternalDevice
    {
        public ListedExternalDevice(string id, string address, string description)
        {
            Id = id;
            Address = address;
            Description = description;
        }

        public string Id { get; }

        public string Address { get; }

        public string Description { get; }
    }
}
