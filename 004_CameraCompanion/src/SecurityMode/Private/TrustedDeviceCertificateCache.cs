/*
 * Singleton cache of trusted device certificates, separate from the gateway cache.
 */
using Axis.Core.DependencyInjection;
using Autofac;

namespace CameraCompanion.SecurityMode.Private
{
    [SingleInstance]
    internal class TrustedDeviceCertificateCache : TrustedCertificateCacheBase, ITrustedDeviceCertificateCache
    {
    }
}
