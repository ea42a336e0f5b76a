// Stand-in for the maker's Axis.Vapix PTZ API (ptz.cgi): capabilities, position, moves, zoom and presets of a video source.
namespace Axis.Vapix.Ptz
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IPtzClient
    {
        Task<PtzCapabilities> GetPtzCapabilitiesAsync(VapixVideoSource videoSource, CancellationToken ct = default);

        Task<PtzPosition> GetPtzPositionAsync(VapixVideoSource videoSource, CancellationToken ct = default);

        Task CenterAsync(VapixVideoSource videoSource, PtzCenterCoordinates centerCoordinates, CancellationToken ct = default);

        Task MoveAsync(VapixVideoSource videoSource, PtzDirection direction, CancellationToken ct = default);

        Task ContinuousPanTiltMoveAsync(VapixVideoSource videoSource, int panSpeed, int tiltSpeed, CancellationToken ct = default);

        Task ZoomAsync(VapixVideoSource videoSource, int steps, CancellationToken ct = default);

        Task ContinuousZoomAsync(VapixVideoSource videoSource, int zoomSpeed, CancellationToken ct = default);

        Task<IList<string>> GetPresetNamesAsync(VapixVideoSource videoSource, CancellationToken ct = default);

        Task GotoPresetAsync(VapixVideoSource videoSource, string presetName, CancellationToken ct = default);

        Task GotoPresetAsync(VapixVideoSource videoSource, int presetIndex, CancellationToken ct = default);

        /// <summary>Sends ptz.cgi arguments as they are (e.g. zoom, focus, autofocus, iris).</summary>
        Task SendArgumentsAsync(VapixVideoSource videoSource, System.Collections.Specialized.NameValueCollection arguments, CancellationToken ct = default);
    }
}
