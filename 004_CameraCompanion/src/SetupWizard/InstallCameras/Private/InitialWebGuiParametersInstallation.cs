using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CameraCompanion.Wrappers.Vapix.Param;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    /// <summary>
    /// Marks the initial setup of the device's web interface as done, so a browser visit after the
    /// install does not start a first-time setup. A device without the parameter keeps going: the
    /// wrapper logs the failure and the install goes on.
    /// </summary>
    internal class InitialWebGuiParametersInstallation : IInitialWebGuiParametersInstallation
    {
        private readonly IParamClientWrapper paramClientWrapper;

        public InitialWebGuiParametersInstallation(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public Task SetParametersAsync(InstallCamera installCamera)
        {
            Parameter.RequiresNotNull(installCamera);
            Log.Info("Setting initial web interface parameters on {0}", installCamera);
            return paramClientWrapper.TrySetParametersAsync(installCamera.ToDevice(), new NameValueCollection
            {
                { VapixParameters.WebGuiInitialSetupDone, VapixParameters.YesParameter },
            }, CancellationToken.None);
        }
    }
}
