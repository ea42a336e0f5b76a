using Axis.Core.Contracts;
using CameraCompanion.Configuration.ConfigurationTasks;
using Common.Telemetry;
using Parameter = Axis.Core.Contracts.Parameter;

namespace CameraCompanion.Cameras.ErrorStatus.ConfigurableError
{
    /// <summary>
    /// The members of <see cref="ConfigurableCameraErrorBase"/> that its callers use.
    /// </summary>
    public interface IConfigurableCameraError
    {
        Camera Camera { get; }

        bool IsDeviceConfigurable { get; }

        ConfigurationStatus ConfigurationStatus { get; }

        abstract string ErrorStatusMessage { get; }

        abstract string TrackName { get; }
    }
}
