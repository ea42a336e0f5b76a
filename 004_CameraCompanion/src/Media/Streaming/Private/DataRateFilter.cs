/*
 * A pass-through filter that measures video data rate. Each video frame's start time and byte
 * length go to the calculator, and the updated rate is passed to the callback. Every frame is then
 * forwarded to Output. Start resets the calculator so each run begins with no history, and Output
 * must be assigned once before Start or Stop.
 */
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using CameraCompanion.Media.StreamingSessions;
using System;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class DataRateFilter : IDataRateFilter
    {
        private readonly IDataRateCalculator dataRateCalculator;
        /// <summary>
        /// Invoked from Write after every video frame, with the rate as it stands after that frame.
        /// </summary>
        private readonly Action<DataRate> updateDataRateAction;

        private IWriteFilter<MediaFrame> output;

        public DataRateFilter(
            IDataRateCalculator dataRateCalculator,
            Action<DataRate> updateDataRateAction)
        {
            Parameter.RequiresNotNull(dataRateCalculator);

            this.dataRateCalculator = dataRateCalculator;
            this.updateDataRateAction = updateDataRateAction;
        }

        public IWriteFilter<MediaFrame> Output
        {
            get
            {
                return output;
            }
            set
            {
                if (output != null)
                {
                    throw new InvalidOperationException("Output filter already set");
                }

                output = value;
            }
        }

        public void Start()
        {
            // Start and Stop throw at once when Output was never assigned.
            if (output == null)
            {
                throw new InvalidOperationException("Missing output filter.");
            }

            Log.Debug();

            // Resetting before the downstream start keeps samples from an earlier run out of the
            // new rate.
            dataRateCalculator.Reset();

            output.Start();
        }

        public FilterInfo GetFilterInfo()
        {
            return new FilterInfo(nameof(DataRateFilter));
        }

        public void Stop()
        {
            if (output == null)
            {
                throw new InvalidOperationException("Output not set");
            }

            Log.Debug();

            output.Stop();
        }

        public void Write(MediaFrame mediaFrame)
        {
            Parameter.RequiresNotNull(mediaFrame);

            // Only MajorFormat.Video frames are counted; other formats pass through without
            // changing the rate.
            if (mediaFrame.MajorFormat == MajorFormat.Video)
            {
                dataRateCalculator.Append(mediaFrame.StartTime, mediaFrame.GetData().Length);
                // This reports 0 until the calculator has two samples with distinct timestamps.
                updateDataRateAction(new DataRate(dataRateCalculator.CurrentDataRate));
            }

            // Every frame is forwarded, whether it was counted or not.
            output.Write(mediaFrame);
        }
    }
}
