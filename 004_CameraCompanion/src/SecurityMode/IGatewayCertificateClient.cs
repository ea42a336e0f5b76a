/*
 * Fetches a thumbprint from an NVR device, wrapped in a ClientResponse of string.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Common.Service;
using CameraCompanion.Devices;

namespace CameraCompanion.SecurityMode;

internal interface IGatewayCertificateClient
{
    Task<ClientResponse<string>> GetThumbprintAsync(Device nvrDevice, CancellationToken ct);
}
