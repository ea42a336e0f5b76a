/*
 * Runs one audio transmission to a camera address and port with the given credentials, and lets
 * another caller stop it. StartAsync creates a cancellation source and stores it in a field so
 * Stop can cancel it. It then awaits the transmit filter chain until the chain finishes, fails
 * with a media error or is cancelled. The error and the cancellation are logged rather than
 * thrown. Afterwards the source is disposed, and the field is cleared only if it still refers to
 * this run's source.
 */
namespace CameraCompanion.LiveView.Private.AudioTransmission
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;
    using CameraCompanion.Devices.DeviceConnection;
    using CameraCompanion.Media.Audio.Transmit;

    /// <summary>
    /// Represents an audio transmission to a camera.
    /// </summary>
    internal class AudioTransmission : IAudioTransmission
    {
        private readonly IAudioTransmitFilterChainRunner audioTransmitFilterChainRunner;
        private readonly ConnectionInfo connectionInfo;
        private readonly NetworkCredential credentials;
        /// <summary>
        /// Source of the run in progress, or null when none is running. Stop called before
        /// StartAsync or after a run has ended does nothing.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioTransmission"/> class.
        /// </summary>
        /// <param name="connectionInfo">The connection info.</param>
        /// <param name="credentials">The credentials.</param>
        /// <param name="audioTransmitFilterChainRunner">The audio transmit filter chain runner.</param>
        public AudioTransmission(
            ConnectionInfo connectionInfo, 
            NetworkCredential credentials, 
            IAudioTransmitFilterChainRunner audioTransmitFilterChainRunner)
        {
            this.connectionInfo = connectionInfo;
            this.credentials = credentials;
            this.audioTransmitFilterChainRunner = audioTransmitFilterChainRunner;
        }

        /// <inheritdoc/>
        public async Task StartAsync()
        {
            // A local copy is kept so that the finally block disposes this run's source even if a
            // later StartAsync has replaced the field.
            var cts = new CancellationTokenSource();
            this.cts = cts;

            try
            {
                await this.audioTransmitFilterChainRunner.ExecuteAsync(
                    this.connectionInfo.Address, 
                    this.connectionInfo.Port, 
                    this.credentials,
                    cts.Token);
            }
            catch (MediaException e)
            {
                Log.Warn(e);
            }
            catch (OperationCanceledException)
            {
                Log.Info($"Audio transmission canceled to: {this.connectionInfo}");
            }
            finally
            {
                cts.Dispose();
                // The compare-exchange clears the field only when it still holds this run's
                // source, so a newer run started meanwhile keeps its own source for Stop.
                Interlocked.CompareExchange(ref this.cts, null, cts);
            }
        }
        
        /// <inheritdoc/>
        public void Stop()
        {
            this.cts?.Cancel();
        }
    }
}
