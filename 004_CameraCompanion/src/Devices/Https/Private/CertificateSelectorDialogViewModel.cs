/*
 * Holds the state of the certificate selection dialog: a message, the certificates offered and the
 * one currently selected. The dialog binds to this model.
 */
using System.Collections.Generic;
using Axis.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.Devices.Https.Private
{
    internal class CertificateSelectorDialogViewModel : HelpEnabledDialogViewModelBase, ICertificateSelectorDialogViewModel
    {
        public CertificateSelectorDialogViewModel(
            IHelpService helpService, string message, IEnumerable<CertificateData> certificates, CertificateData selectedCertificate)
            : base(HelpId.SecurityModeCertificateSelectorDialog, helpService)
        {
            Message = message;
            Certificates = certificates;
            SelectedCertificate = selectedCertificate;
        }

        public string Message { get; }

        public IEnumerable<CertificateData> Certificates { get; }

        /// <summary>
        /// Stored through the base class Get/Set rather than a backing field; the caller reads the
        /// choice from this property after the dialog closes.
        /// </summary>
        public CertificateData SelectedCertificate
        {
            get => Get<CertificateData>();
            set => Set(value);
        }

        /// <summary>
        /// Both the close button and the help button are hidden, so the dialog offers neither.
        /// </summary>
        public override System.Windows.Visibility CloseVisibility => System.Windows.Visibility.Collapsed;

        public override System.Windows.Visibility HelpVisibility => System.Windows.Visibility.Collapsed;
    }
}
