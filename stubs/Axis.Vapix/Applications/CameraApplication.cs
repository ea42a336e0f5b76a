// Stand-in for the maker's Axis.Vapix device API: an application installed on a device (list.cgi).
namespace Axis.Vapix.Applications
{
    public class CameraApplication
    {
        public CameraApplication(string name, string niceName, string version, ApplicationStatus status, string applicationId = null)
        {
            Name = name;
            NiceName = niceName;
            Version = version;
            Status = status;
            ApplicationId = applicationId;
        }

        public string Name { get; }

        public string NiceName { get; }

        public string Version { get; }

        public ApplicationStatus Status { get; }

        public string ApplicationId { get; }
    }
}
