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
    /// Makes an installed device skip its own setup wizard. A device that does not know the
    /// parameter has no such wizard, so a refusal is logged and the install goes on.
    /// </summary>
    internal class SkipAcaWizardInstallation : ISkipAcaWizardInstallation, IAcaWizardConfigurator
    {
        private readonly IParamClientWrapper paramClientWrapper;
        private readonly IToVapixDeviceConverter toVapixDeviceConverter;

        public SkipAcaWizardInstallation(IParamClientWrapper paramClientWrapper, IToVapixDeviceConverter toVapixDeviceConverter)
        {
            this.paramClientWrapper = paramClientWrapper;
            this.toVapixDeviceConverter = toVapixDeviceConverter;
        }

        public async Task SetSkipWizardParameterAsync(InstallCamera installCamera)
        {
            Parameter.RequiresNotNull(installCamera);
            var device = await toVapixDeviceConverter.ToVapixDeviceAsync(installCamera);
            await ConfigureWizardToBeSkippedAsync(device, CancellationToken.None);
        }

        public async Task ConfigureWizardToBeSkippedAsync(VapixDevice device, CancellationToken ct)
        {
            Parameter.RequiresNotNull(device);
            try
            {
                await paramClientWrapper.SetParametersAsync(device, new NameValueCollection
                {
                    { VapixParameters.SkipSetupWizard, VapixParameters.YesParameter },
                }, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Could not make {0} skip its setup wizard: {1}", device, e.Message);
            }
        }
    }
}
