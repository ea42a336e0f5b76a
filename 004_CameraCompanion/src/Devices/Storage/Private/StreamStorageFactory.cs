/*
 * Builds the StreamStorageInfo that makes an NVR chosen in the wizard the recording target for one
 * camera, pairing the NVR's own serial number and credentials with a freshly generated account for
 * the stream.
 */
using CameraCompanion.Cameras.Status.Private;
using CameraCompanion.Devices.Storage.NetworkStorage.Nvr;

using Axis.Core.Contracts;
using Axis.Vapix;

using Common.Security;

using System.Net;

namespace CameraCompanion.Devices.Storage.Private
{
    internal class StreamStorageFactory : IStreamStorageFactory
    {
        private const string StreamStorageUserName = "StreamStorage";
        private const int PasswordLength = 64;
        private const int NonAlphaNumericCharacters = 23;
        private readonly ISecurePasswordGenerator securePasswordGenerator;

        public StreamStorageFactory(ISecurePasswordGenerator securePasswordGenerator)
        {
            this.securePasswordGenerator = securePasswordGenerator;
        }

        public StreamStorageInfo Create(SelectableNvr wizardNvr, string nvrName, string cameraSerialNumber, int? retentionTimeInDays)
        {
            Parameter.RequiresNotNull(wizardNvr);
            Parameter.RequiresNotNullOrWhiteSpace(nvrName);
            Parameter.RequiresNotNullOrWhiteSpace(cameraSerialNumber);

            // Check whether the Nvr can see the device.
            var operative = wizardNvr.IsDeviceInstalledOnNvr(cameraSerialNumber);

            // Operative reflects whether the NVR already has the camera installed; the disk ID is
            // "HDD_DISK" only when the NVR supports the disk CGI, otherwise null.
            return new StreamStorageInfo(
                new Device(wizardNvr.NvrDevice.SerialNumber, wizardNvr.NvrDevice.Credentials), 
                nvrName, 
                operative, 
                cameraSerialNumber, 
                CreateCredentials(),
                retentionTimeInDays, 
                wizardNvr.SupportsDiskCgi ? "HDD_DISK" : null);
        }

        private NetworkCredential CreateCredentials()
        {
            // Each call generates a new password, passing PasswordLength and the
            // NonAlphaNumericCharacters count, under the fixed StreamStorage user name.
            var password = securePasswordGenerator.CreateSecurePassword(PasswordLength, NonAlphaNumericCharacters);
            return new NetworkCredential(StreamStorageUserName, password);
        }
    }
}
