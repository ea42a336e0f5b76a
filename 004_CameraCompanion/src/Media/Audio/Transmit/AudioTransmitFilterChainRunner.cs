using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Axis.MediaStreaming.AudioTransmit;
using CameraCompanion.Settings;

namespace CameraCompanion.Media.Audio.Transmit
{
    /// <summary>
    /// Runs the streaming library's audio-transmit chain to a device until cancelled; the digest
    /// authentication timeout (milliseconds) comes from its setting.
    /// </summary>
    internal class AudioTransmitFilterChainRunner : IAudioTransmitFilterChainRunner
    {
        private readonly IAudioTransmitDigestTimeout digestTimeout;

        public AudioTransmitFilterChainRunner(IAudioTransmitDigestTimeout digestTimeout)
        {
            this.digestTimeout = digestTimeout;
        }

        public Task ExecuteAsync(string address, int port, NetworkCredential credentials, CancellationToken ct, Action startedAction = null)
        {
            return AudioTransmitFilterChain.RunAsync(address, port, credentials, TimeSpan.FromMilliseconds(this.digestTimeout.Value), ct, startedAction);
        }
    }
}
