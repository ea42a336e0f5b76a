/*
 * Issues certificate and security-policy requests to a single device. It creates a self-signed
 * certificate under a fixed id, reads certificates and their statuses, sets one status, deletes
 * the certificate with that fixed id and writes the HTTP/HTTPS group policy. Each method checks
 * its arguments and forwards a built request to the certificate client or the parameter wrapper,
 * then returns that call's task; nothing is kept between calls. The id used by
 * GenerateCertificateAsync is the same one that DeleteObbeViaCertificateAsync removes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.SecurityMode.Extensions;
using CameraCompanion.Wrappers.Vapix.Param;
using Axis.Vapix;
using Axis.Vapix.DeviceService;
using static Axis.Vapix.Parameters.System;
using Autofac;
using Axis.Core.DependencyInjection;
using System.Collections.Specialized;

namespace CameraCompanion.SecurityMode.Private
{
    internal class DeviceCertificateClient : IDeviceCertificateClient
    {
        private const string DefaultDeviceCertificateId = "Default (self-signed)";
        /// <summary>
        /// This offset is applied to the current local time to get the start of validity, so the
        /// new certificate is dated one month back rather than starting now, which keeps it valid
        /// on a device whose clock runs up to a month behind.
        /// </summary>
        private const int CertificateValidityMonthOffset = -1;
        private const string DefaultSubjectCnPrefix = "axis-";

        private readonly IParamClientWrapper paramClientWrapper;
        private readonly ICertificateClient certificateClient;
        private readonly ITimeSource timeSource;

        /// <summary>
        /// Fixed end of validity used for every generated certificate, however late it is created.
        /// </summary>
        private readonly DateTime certificateExpirationDate = new DateTime(2037, 12, 31);

        public DeviceCertificateClient(
            IParamClientWrapper paramClientWrapper,
            ICertificateClient certificateClient,
            ITimeSource timeSource)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.certificateClient = certificateClient;
            this.timeSource = timeSource;
        }

        /// <summary>
        /// The returned task comes straight from the certificate client, so request failures
        /// surface only when the caller awaits it.
        /// </summary>
        public Task<CreateCertificateResponse> GenerateCertificateAsync(
            VapixDevice vapixDevice, string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));

            var currentDateTime = timeSource.GetLocalTime();

            var request = new CreateCertificateRequest(
                DefaultDeviceCertificateId,
                GetDefaultCertificateSubject(serialNumber),
                currentDateTime.AddMonths(CertificateValidityMonthOffset),
                certificateExpirationDate);

            return certificateClient.GenerateCertificatesAsync(vapixDevice, request, ct);
        }

        public async Task<IList<Certificate>> GetCertificatesAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));

            var response = await certificateClient.GetCertificatesAsync(vapixDevice, ct);

            return response.Certificates;
        }

        public async Task<IList<CertificateStatus>> GetCertificatesStatusAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));

            var response = await certificateClient.GetCertificatesStatusAsync(vapixDevice, ct);

            return response.CertificateStatuses;
        }

        public Task SetCertificateStatusAsync(VapixDevice vapixDevice, CertificateStatus certificateStatus, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));
            Parameter.RequiresNotNull(certificateStatus, nameof(certificateStatus));

            // The client's request takes a list, so the single status is wrapped in a one-item
            // list.
            var request = new SetCertificatesStatusRequest(new List<CertificateStatus> { certificateStatus });

            return certificateClient.SetCertificatesStatusAsync(vapixDevice, request, ct);
        }

        public Task DeleteObbeViaCertificateAsync(VapixDevice vapixDevice, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));

            var request = new DeleteCertificatesRequest(new[] {DefaultDeviceCertificateId});

            return certificateClient.DeleteCertificatesAsync(vapixDevice, request, ct);
        }

        public Task SetGroupPolicyAsync(VapixDevice vapixDevice, SecurityModePolicies securityModePolicies, CancellationToken ct)
        {
            Parameter.RequiresNotNull(vapixDevice, nameof(vapixDevice));

            var securityMode = securityModePolicies.ToSecurityMode();
            // The admin, operator and viewer groups all get the same mode, so one policy applies
            // to every user level on the device.
            var vapixProperties = new NameValueCollection
            {
                {BoaGroupPolicy.admin, securityMode},
                {BoaGroupPolicy.@operator, securityMode},
                {BoaGroupPolicy.viewer, securityMode}
            };

            return paramClientWrapper.SetParametersAsync(vapixDevice, vapixProperties, ct);
        }

        /// <summary>
        /// For example, serial number AB12CD gives the subject axis-ab12cd.
        /// </summary>
        private static string GetDefaultCertificateSubject(string serialNumber)
        {
            return string.Concat(DefaultSubjectCnPrefix, serialNumber.ToLowerInvariant());
        }
    }
}
