using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix.Ptz;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.ImageSettings;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.LiveView.MechanicalPtz
{
    /// <summary>
    /// Service that provides information on, and control of, mechanical PTZ devices.
    /// </summary>
    public interface IPtzService : IImageSettingsPersister
    {
        /// <summary>
        /// Calls the specific <paramref name="device"/> to pan/tilt the view to center
        /// on the point indicated by <paramref name="centerCoordinates"/>.
        /// </summary>
        /// <param name="device">The device on which to execute the command.</param>
        /// <param name="centerCoordinates">The coordinates of the point to center on.</param>
        /// <returns>A task representing the work.</returns>
        Task CenterAsync(PtzDevice device, PtzCenterCoordinates centerCoordinates);

        /// <summary>
        /// Calls the specified <paramref name="device"/> to move in the direction
        /// indicated by <paramref name="direction"/>.
        /// </summary>
        /// <param name="device">The device on which to execute the command.</param>
        /// <param name="direction">The direction in which to move.</param>
        /// <returns>A task representing the work.</returns>
        Task MoveAsync(PtzDevice device, PtzDirection direction);

        /// <summary>
        /// Moves continuously at the given speeds until the token is cancelled; the signs of the
        /// speeds set the direction.
        /// </summary>
        Task ContinuousPanTiltMoveAsync(PtzDevice device, int panSpeed, int tiltSpeed, CancellationToken ct);

        /// <summary>
        /// Calls the specified <paramref name="device"/> to zoom 
        /// by the specified number of <paramref name="steps"/>.
        /// </summary>
        /// <param name="device">The device on which to execute the command.</param>
        /// <param name="steps">The number of steps to zoom.</param>
        /// <returns>A task representing the work.</returns>
        Task ZoomAsync(PtzDevice device, int steps);

        /// <summary>
        /// Zooms continuously at the given speed until the token is cancelled.
        /// </summary>
        Task ContinuousZoomAsync(PtzDevice device, int zoomSpeed, CancellationToken ct);

        /// <summary>
        /// Yields the available ptz presets on the specified <paramref name="device"/>.
        /// </summary>
        /// <param name="device">The device on which to execute the command</param>
        /// <returns>The names of the configured ptz presets on the device</returns>
        Task<IList<string>> GetPresetNamesAsync(PtzDevice device);

        /// <summary>
        /// Goes to a preset by its name as returned by GetPresetNamesAsync.
        /// </summary>
        Task GotoPresetAsync(PtzDevice device, string presetName);

        /// <summary>
        /// Goes to a preset by its position rather than its name; the token cancels the request.
        /// </summary>
        Task GotoPresetAsync(PtzDevice device, int presetIndex, CancellationToken ct);

    }
}
