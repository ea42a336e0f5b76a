/*
 * Turns a camera install status into the localized text shown on the setup wizard's finish page,
 * as a one-way WPF value converter. Any status without its own case yields Binding.DoNothing, so
 * the bound target keeps its previous value.
 */
namespace CameraCompanion.SetupWizard.Finish.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using CameraCompanion.Common.UI.Converters;
    using CameraCompanion.Properties;
    using CameraCompanion.SetupWizard.InstallCameras;

    internal class CameraInstallStatusToStringConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed status is unboxed to its integer value. Anything else, null included,
            // becomes 0, which is then treated as whichever status member has that underlying
            // value, if any.
            int status = value is CameraInstallStatus ? (int)(CameraInstallStatus)value : 0;
            // Casting back from int lets an undefined numeric value reach the switch and fall
            // through to the default branch rather than fail.
            CameraInstallStatus resolvedStatus = (CameraInstallStatus)status;

            switch (resolvedStatus)
            {
                case CameraInstallStatus.UnknownError: return Resources.CameraInstallStatus_Unknown_Error;
                case CameraInstallStatus.AgentInstallationError: return Resources.CameraInstallStatus_AgentInstallation;
                case CameraInstallStatus.VmdInstallationError: return Resources.CameraInstallStatus_VmdInstallation;
                case CameraInstallStatus.DoorStationInstallationError: return Resources.CameraInstallStatus_DoorStationInstallation;
                case CameraInstallStatus.CaptureModeInstallationError: return Resources.CameraInstallStatus_CaptureModeInstallation;
                case CameraInstallStatus.UserInstallationError: return Resources.CameraInstallStatus_UserInstallation;
                case CameraInstallStatus.CaptureFrequencyError: return Resources.CameraInstallStatus_CaptureFrequency;
                case CameraInstallStatus.NetworkShareInstallationError: return Resources.CameraInstallStatus_NetworkShareInstallation;
                case CameraInstallStatus.SDCardInstallationError: return Resources.CameraInstallStatus_SDCardInstallation;
                case CameraInstallStatus.NvrInstallationError: return Resources.CameraInstallStatus_NvrInstallation;
                case CameraInstallStatus.StorageInstallationError: return Resources.CameraInstallStatus_StorageInstallation;
                case CameraInstallStatus.DnsInstallationError: return Resources.CameraInstallStatus_DnsInstallation;
                case CameraInstallStatus.StatusIndicationInstallationError: return Resources.CameraInstallStatus_StatusIndicationInstallation;
                case CameraInstallStatus.RecordingsInstallationError: return Resources.CameraInstallStatus_RecordingsInstallation;
                case CameraInstallStatus.DateTimeInstallationError: return Resources.CameraInstallStatus_DateTimeInstallation;
                case CameraInstallStatus.InvalidCredentials: return Resources.CameraInstallStatus_InvalidCredentials;
                case CameraInstallStatus.NoContact: return Resources.CameraInstallStatus_NoContact;
                case CameraInstallStatus.UntrustedCertificate: return Resources.CameraInstallStatus_UntrustedCertificate;
                case CameraInstallStatus.Ok: return Resources.CameraInstallStatus_OK;
                // A failed factory-default restore is reported with the restore-error text, not
                // with a text named after the status itself.
                case CameraInstallStatus.FactoryDefaultError: return Resources.CameraInstallStatus_RestoreError;
                case CameraInstallStatus.Installing: return Resources.CameraInstallStatus_Installing;
                case CameraInstallStatus.Restoring: return Resources.CameraInstallStatus_Restoring;
                case CameraInstallStatus.WaitingToInstall: return Resources.CameraInstallStatus_WaitingToInstall;
                // Binding.DoNothing is a WPF sentinel that tells the binding engine to skip the
                // update. A status with no case here therefore leaves the previous text on screen
                // instead of showing an empty string.
                default: return Binding.DoNothing;
            }
        }
    }
}
