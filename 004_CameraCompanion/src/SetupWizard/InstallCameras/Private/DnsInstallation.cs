using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Keeps name resolution working on a camera with a static network setup: when it takes DNS
    /// from DHCP, or has servers configured by hand, nothing changes; otherwise the servers the
    /// resolver is using are written in as the static servers so they stay after a restart.
    /// </summary>
    internal class DnsInstallation : IDnsInstallation
    {
        private static readonly string[] DnsParameters =
        {
            VapixParameters.ObtainFromDhcp,
            VapixParameters.StaticDnsServer1,
            VapixParameters.StaticDnsServer2,
            VapixParameters.ActualNameServer1,
            VapixParameters.ActualNameServer2,
        };

        private readonly IParamClientWrapper paramClientWrapper;

        public DnsInstallation(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task InstallDnsAsync(InstallCamera camera)
        {
            Parameter.RequiresNotNull(camera);
            try
            {
                var device = camera.ToDevice();
                var values = await paramClientWrapper.GetParametersAsync(device, DnsParameters, CancellationToken.None);
                if (values[VapixParameters.ObtainFromDhcp] == VapixParameters.YesParameter
                    || !string.IsNullOrWhiteSpace(values[VapixParameters.StaticDnsServer1])
                    || string.IsNullOrWhiteSpace(values[VapixParameters.ActualNameServer1]))
                {
                    Log.Info("DNS left as it is on {0}", camera);
                    return;
                }

                await paramClientWrapper.SetParametersAsync(device, new NameValueCollection
                {
                    { VapixParameters.StaticDnsServer1, values[VapixParameters.ActualNameServer1] },
                    { VapixParameters.StaticDnsServer2, values[VapixParameters.ActualNameServer2] ?? string.Empty },
                }, CancellationToken.None);
                Log.Info("DNS servers in use set as static servers on {0}", camera);
            }
            catch (VapixException e)
            {
                throw new CameraInstallException(FormattableString.Invariant($"Failed to install DNS on {camera}"), CameraInstallStatus.DnsInstallationError, e);
            }
        }
    }
}
