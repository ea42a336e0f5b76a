// Stand-in for the maker's Axis.Vapix device API: an installed application as the newer list API reports it.
namespace Axis.Vapix.Applications
{
    using System;

    public class CameraApplicationV2
    {
        public CameraApplicationV2(string name, string configurationPage, ApplicationStatus status, ApplicationLicenseStatus licenseStatus, string applicationId,
            string version, string vendor, string niceName, DateTime licenseExpirationDate, string validationResult)
        {
            Name = name;
            ConfigurationPage = configurationPage;
            Status = status;
            LicenseStatus = licenseStatus;
            ApplicationId = applicationId;
            Version = version;
            Vendor = vendor;
            NiceName = niceName;
            LicenseExpirationDate = licenseExpirationDate;
            ValidationResult = validationResult;
        }

        public string Name { get; }

        public string ConfigurationPage { get; }

        public ApplicationStatus Status { get; }

        public ApplicationLicenseStatus LicenseStatus { get; }

        public string ApplicationId { get; }

        public string Version { get; }

        public string Vendor { get; }

        public string NiceName { get; }

        public DateTime LicenseExpirationDate { get; }

        public string ValidationResult { get; }
    }
}
