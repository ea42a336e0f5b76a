/*
 * Reports a failed camera installation together with the install status it ended in. When the
 * inner exception is a VapixException it is also exposed through its own property and written into
 * the serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Axis.Vapix;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    [Serializable]
    public class CameraInstallException : Exception
    {
        public CameraInstallException(string message, CameraInstallStatus installStatus, Exception innerException = null)
        : base(message, innerException)
        {
            InstallStatus = installStatus;

            if (innerException != null)
            {
                // A non-null inner exception of any other type leaves VapixException null.
                VapixException = innerException as VapixException;
            }
        }

        public CameraInstallStatus InstallStatus { get; }

        public VapixException VapixException { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The Vapix exception is stored under the key "VapixException" on top of the base
            // exception data.
            info.AddValue("VapixException", VapixException);
        }
    }
}
