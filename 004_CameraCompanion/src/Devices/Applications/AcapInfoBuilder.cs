/*
 * Reads a device's architecture parameter and turns it into install information for that
 * architecture. BuildAsync checks the device, asks the param client for this one parameter, parses
 * the returned text and passes the parsed architecture to the subclass's BuildAcapInfo, which
 * alone decides the concrete result.
 */
namespace CameraCompanion.Devices.Applications
{
    using System.Threading;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Vapix.Parameters;

    using CameraCompanion.Devices.Chipset;
    using CameraCompanion.Wrappers.Vapix.Param;

    internal abstract class AcapInfoBuilder : IAcapInfoBuilder
    {
        private readonly IParamClientWrapper paramClientWrapper;
        /// <summary>
        /// Holds only the architecture key. The response is read back with the same key, so the two
        /// must stay in step.
        /// </summary>
        private readonly string[] vapixParameters = { Axis.Vapix.Parameters.Properties.System.Architecture };

        protected AcapInfoBuilder(IParamClientWrapper paramClientWrapper)
        {
            this.paramClientWrapper = paramClientWrapper;
        }

        public async Task<AcapInstallInfo> BuildAsync(Device device, CancellationToken ct)
        {
            device.RequiresNotNull(nameof(device));

            var architectureResponse =
                await this.paramClientWrapper.GetParametersAsync(device, this.vapixParameters, ct);
            var architecture = ArchitectureParser.Parse(architectureResponse[Axis.Vapix.Parameters.Properties.System.Architecture]);
            return this.BuildAcapInfo(architecture);
        }

        /// <summary>
        /// Subclasses map the parsed architecture to their own install info. No device access is
        /// needed here.
        /// </summary>
        protected abstract AcapInstallInfo BuildAcapInfo(Architecture architecture);
    }
}
