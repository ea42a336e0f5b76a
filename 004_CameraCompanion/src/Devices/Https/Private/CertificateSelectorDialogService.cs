/*
 * Shows a dialog that lets the user pick a certificate for one device and returns the pick. The
 * prompt text is the localized resource message formatted with the serial number. The view model
 * comes from the injected factory, built from that message, the candidate certificates and the
 * preselected one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.Https.Private
{
    internal class CertificateSelectorDialogService : ICertificateSelectorDialogService
    {
        private readonly IViewService viewService;
        /// <summary>
        /// Factory that takes the message, the candidate list and the initial selection, in that
        /// order.
        /// </summary>
        private readonly Func<string, IEnumerable<CertificateData>, CertificateData, ICertificateSelectorDialogViewModel> certificateSelectorDialogViewModelProvider;

        public CertificateSelectorDialogService(IViewService viewService, Func<string, IEnumerable<CertificateData>, CertificateData, ICertificateSelectorDialogViewModel> certificateSelectorDialogViewModelProvider)
        {
            this.viewService = viewService;
            this.certificateSelectorDialogViewModelProvider = certificateSelectorDialogViewModelProvider;
        }

        public CertificateData ShowCertificateSelectorDialog(string serialNumber, IEnumerable<CertificateData> certificatesCollection,
            CertificateData selectedCertificate)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            Parameter.RequiresNotNull(certificatesCollection);
            Parameter.RequiresNotNull(selectedCertificate);

            Log.Info($"ControlEvent - Showing Select Certificate Dialog for {serialNumber}.");
            var message = string.Format(CultureInfo.CurrentCulture, Resources.CertificateConfigurationServiceDialog_Message, serialNumber);
            var viewModel = certificateSelectorDialogViewModelProvider(message, certificatesCollection, selectedCertificate);
            viewService.ShowDialog<CertificateSelectorDialog>(viewModel);
            // Read from the view model after ShowDialog returns, so the result is whatever
            // selection the dialog left in it.
            return viewModel.SelectedCertificate;
        }
    }
}
