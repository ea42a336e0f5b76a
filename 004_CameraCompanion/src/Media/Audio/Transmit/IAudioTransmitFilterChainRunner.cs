using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Media.Audio.Transmit
{
    /// <summary>
    /// Filter chain which handles the media transmission. Tell's you if the playback fails and 
    /// what the reason is.
    /// </summary>
    public interface IAudioTransmitFilterChainRunner
    {
        /// <summary>
        /// Play media from an RTSP server via a session initiated as Input over SDES/TCP.
        /// </summary>
        /// <param name="address">The address to connect to.</param>
        /// <param name="port">The port to connect to.</param>
        /// <param name="credentials">The network credentials to use with authentication.</param>
        /// <param name="ct">The cancellation token.</param>
        Task ExecuteAsync(string address, int port, NetworkCredential credentials, CancellationToken ct, Action startedAction = null);
    }
}
