/*
 * Singleton cache of trusted gateway certificates, separate from the device cache.
 */
using Axis.Core.DependencyInjection;
using Autofac;

namespace CameraCompanion.SecurityMode.Private
{
    [SingleInstance]
    internal class TrustedGatewayCertificateCache : TrustedCertificateCacheBase, ITrustedGatewayCertificateCache
    {
    }
}
