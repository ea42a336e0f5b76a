using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Properties;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace CameraCompanion.Devices.Https
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Https.Private.CertificateSelectorDialogService"/> that its callers use.
    /// </summary>
    public interface ICertificateSelectorDialogService
    {
        CertificateData ShowCertificateSelectorDialog(string serialNumber, IEnumerable<CertificateData> certificatesCollection, CertificateData selectedCertificate);
    }
}
