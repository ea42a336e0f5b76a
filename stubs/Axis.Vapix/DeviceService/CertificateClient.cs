// Stand-in for the maker's Axis.Vapix device-service (certificate) API, answered from the simulated
// device: generating makes a real self-signed certificate (RSA 2048, see SelfSignedCertificate) under the given id, one
// certificate at a time is active, and the device starts with its own self-signed default (made once: the certificates
// are kept in its saved state).
namespace Axis.Vapix.DeviceService
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Simulation;

    public class CertificateClient : ICertificateClient
    {
        public Task<CreateCertificateResponse> GenerateCertificatesAsync(VapixDevice device, CreateCertificateRequest request, CancellationToken ct)
        {
            var simulated = Seed(SimulatedDevices.Authorize(device, UserGroup.Admin));
            var der = SelfSignedCertificate.Create(request.Subject, request.ValidFrom, request.ValidTo, out var key);
            lock (simulated.DeviceCertificates)
            {
                simulated.DeviceCertificates.RemoveAll(c => c.Id == request.CertificateId);
                simulated.DeviceCertificates.Add(new SimulatedCertificate { Id = request.CertificateId, Der = der, Key = key });
            }

            return Task.FromResult(new CreateCertificateResponse(request.CertificateId, new BinaryData(der)));
        }

        public Task<GetCertificatesResponse> GetCertificatesAsync(VapixDevice device, CancellationToken ct)
        {
            var simulated = Seed(SimulatedDevices.Authorize(device, UserGroup.Admin));
            lock (simulated.DeviceCertificates)
            {
                return Task.FromResult(new GetCertificatesResponse(
                    simulated.DeviceCertificates.Select(c => new Certificate(c.Id, new BinaryData(c.Der))).ToList()));
            }
        }

        public Task<GetCertificatesStatusResponse> GetCertificatesStatusAsync(VapixDevice device, CancellationToken ct)
        {
            var simulated = Seed(SimulatedDevices.Authorize(device, UserGroup.Admin));
            lock (simulated.DeviceCertificates)
            {
                return Task.FromResult(new GetCertificatesStatusResponse(
                    simulated.DeviceCertificates.Select(c => new CertificateStatus(c.Id, c.Active)).ToList()));
            }
        }

        public Task SetCertificatesStatusAsync(VapixDevice device, SetCertificatesStatusRequest request, CancellationToken ct)
        {
            var simulated = Seed(SimulatedDevices.Authorize(device, UserGroup.Admin));
            lock (simulated.DeviceCertificates)
            {
                foreach (var status in request.CertificateStatuses)
                {
                    var certificate = simulated.DeviceCertificates.FirstOrDefault(c => c.Id == status.CertificateIdField)
                                      ?? throw new VapixException($"No certificate {status.CertificateIdField} on {device}.");
                    if (status.StatusField)
                    {
                        simulated.DeviceCertificates.ForEach(c => c.Active = false);
                    }

                    certificate.Active = status.StatusField;
                }
            }

            return Task.CompletedTask;
        }

        public Task DeleteCertificatesAsync(VapixDevice device, DeleteCertificatesRequest request, CancellationToken ct)
        {
            var simulated = Seed(SimulatedDevices.Authorize(device, UserGroup.Admin));
            lock (simulated.DeviceCertificates)
            {
                simulated.DeviceCertificates.RemoveAll(c => request.CertificateIds.Contains(c.Id));
            }

            return Task.CompletedTask;
        }

        internal static SimulatedDevice Seed(SimulatedDevice simulated)
        {
            lock (simulated.DeviceCertificates)
            {
                if (!simulated.DefaultCertificateMade)
                {
                    simulated.DefaultCertificateMade = true;
                    var der = SelfSignedCertificate.Create(simulated.Address, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(5), out var key);
                    simulated.DeviceCertificates.Add(new SimulatedCertificate { Id = "default", Der = der, Key = key, Active = true });
                }
            }

            return simulated;
        }
    }
}
