/*
 * Exposes the recordings restart as a configuration operation with a progress description taken
 * from the resources; running it delegates to IRecordingsRestarter for the given camera.
 */
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.Operations;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.ActionRules.Private
{
    internal class RestartRecordingsOperation : IRestartRecordingsOperation
    {
        private readonly IRecordingsRestarter recordingsRestarter;

        public RestartRecordingsOperation(
            IRecordingsRestarter recordingsRestarter)
        {
            this.recordingsRestarter = recordingsRestarter;
        }

        public string Description
        {
            get { return Resources.ConfigurationProgress_RestartingRecordings; }
        }

        /// <summary>
        /// Passes CancellationToken.None, so once started, the restart cannot be cancelled through
        /// this operation.
        /// </summary>
        public Task RunAsync(Camera subject)
        {
            return recordingsRestarter.RestartRecordingsAsync(subject, System.Threading.CancellationToken.None);
        }
    }
}
