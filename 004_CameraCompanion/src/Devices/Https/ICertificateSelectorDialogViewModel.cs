using Axis.UI.Mvvm;
using Common.Help;
using System.Collections.Generic;

namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Https.Private.CertificateSelectorDialogViewModel"/> that its callers use.
    /// </summary>
    public interface ICertificateSelectorDialogViewModel
    {
        string Message { get; }

        IEnumerable<CertificateData> Certificates { get; }

        CertificateData SelectedCertificate { get; set; }

        System.Windows.Visibility CloseVisibility { get; }

        System.Windows.Visibility HelpVisibility { get; }
    }
}
