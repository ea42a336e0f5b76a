/*
 * Multi-value converter that picks the localized message for a camera from two bindings: the
 * status and the ticked flag. For Stopped, NotInstalled, Running, NoContact and
 * InvalidCredentials, the ticked flag chooses between a specific text and the waiting-on-camera
 * text. Each other listed status maps to one fixed text whatever ticked is, and an unlisted status
 * throws.
 */
using System.Globalization;
using CameraCompanion.Common.UI.Converters;
using Axis.Core.Contracts;
using CameraCompanion.RemoteAccess.Installation;
using System;
using CameraCompanion.Properties;

namespace CameraCompanion.RemoteAccess.Configuration.Private
{
    internal class RemoteAccessStatusToMessageConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The array needs at least two entries: a status first and a bool second.
            Parameter.Requires(values[0] is RemoteAccessStatus);
            Parameter.Requires(values[1] is bool);

            var status = (RemoteAccessStatus)values[0];
            var ticked = (bool)values[1];

            switch (status)
            {
                case RemoteAccessStatus.Stopped:
                case RemoteAccessStatus.NotInstalled:
                    // A ticked Stopped or NotInstalled row shows an empty string; for example,
                    // (NotInstalled, false) shows the waiting-on-camera text instead.
                    return ticked ? string.Empty : Resources.RemoteAccessCameraViewModel_WaitingOnCamera;
                case RemoteAccessStatus.Running:
                    return ticked ? Resources.RemoteAccessCameraViewmodel_OK : Resources.RemoteAccessCameraViewModel_WaitingOnCamera; 
                case RemoteAccessStatus.NoContact:
                    return ticked ? Resources.ConfigurationStatus_NoContactWithCamera : Resources.RemoteAccessCameraViewModel_WaitingOnCamera;
                case RemoteAccessStatus.InvalidCredentials:
                    return ticked ? Resources.ConfigurationStatus_InvalidCredentials : Resources.RemoteAccessCameraViewModel_WaitingOnCamera;
                case RemoteAccessStatus.Error:
                // WaitingToBeConfigured shares the error text; the configuration service publishes
                // it ticked when enabling fails.
                case RemoteAccessStatus.WaitingToBeConfigured:
                    return Resources.RemoteAccessCameraViewmodel_Error;
                case RemoteAccessStatus.NotSupported:
                    return Resources.RemoteAccessCameraViewmodel_NotSupported;
                case RemoteAccessStatus.NoConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_NoConnectivity;
                case RemoteAccessStatus.NoInternetConnection:
                    return Resources.RemoteAccessCameraViewmodel_NoInternetConnection;
                case RemoteAccessStatus.UpnpConnected:
                    return Resources.RemoteAccessCameraViewmodel_LocalAccessRequired;
                case RemoteAccessStatus.Disabling:
                    return Resources.RemoteAccess_CameraWaitingForDeactivation;
                case RemoteAccessStatus.Configuring:
                    return Resources.RemoteAccessCameraViewmodel_Working;
                case RemoteAccessStatus.CheckingStatus:
                    return Resources.RemoteAccessCameraViewmodel_CheckingStatus;
                case RemoteAccessStatus.CheckingConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_CheckingConnectivity;
                default:
                    // An unlisted status throws instead of returning a fallback, so a new enum
                    // member needs a case here.
                    throw Asserter.FailException("Unknown Remote Access application status " + status);
            }
        }
    }
}
