// Stand-in for the maker's Axis.Vapix device-service (certificate) API: the certificates on a
// device and which one it serves HTTPS with.
namespace Axis.Vapix.DeviceService
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface ICertificateClient
    {
        Task<CreateCertificateResponse> GenerateCertificatesAsync(VapixDevice device, CreateCertificateRequest request, CancellationToken ct);

        Task<GetCertificatesResponse> GetCertificatesAsync(VapixDevice device, CancellationToken ct);

        Task<GetCertificatesStatusResponse> GetCertificatesStatusAsync(VapixDevice device, CancellationToken ct);

        Task SetCertificatesStatusAsync(VapixDevice device, SetCertificatesStatusRequest request, CancellationToken ct);

        Task DeleteCertificatesAsync(VapixDevice device, DeleteCertificatesRequest request, CancellationToken ct);
    }
}
