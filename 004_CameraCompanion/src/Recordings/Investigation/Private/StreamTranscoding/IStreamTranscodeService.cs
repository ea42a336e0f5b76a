/*
 * Fetches JPEG frames asynchronously for one camera recording between a start and a stop time.
 * Progress reporting and cancellation are optional.
 */
using Axis.Core.Threading;
using Axis.MediaStreaming;
using CameraCompanion.Cameras;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.Investigation.Private.StreamTranscoding
{
    internal interface IStreamTranscodeService
    {
        Task<IList<JpegFrame>> GetImagesAsync(Camera camera, string recordingId, DateTime startTime, DateTime stopTime, IProgressProducer<double> progressProducer = null, CancellationToken cancellationToken = default);
    }
}
