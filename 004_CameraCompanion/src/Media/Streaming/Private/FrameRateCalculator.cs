using System;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// Utility to calculate discrete frame rate using a simple IIR-filter.
    /// The length of the moving average is controlled by the smoothing factor.
    /// </summary>
    internal class FrameRateCalculator
    {
        /// <summary>
        /// Weight of the newest interval after startup. 1 follows only the newest interval, 0
        /// freezes the average.
        /// </summary>
        private readonly double smoothingFactor;

        /// <summary>
        /// Stored as seconds per frame rather than a rate, so averaging intervals stays linear; 0
        /// means no rate known yet.
        /// </summary>
        private double currentSecondsPerSample;
        /// <summary>
        /// DateTime.MinValue marks the state with no sample since Reset.
        /// </summary>
        private DateTime latestSampleTime;
        private int frameCounter;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="smoothingFactor">A double value in the range [0.0-1.0] that controls the length of the moving average.</param>
        public FrameRateCalculator(double smoothingFactor)
        {
            Axis.Core.Contracts.Parameter.Requires(smoothingFactor >= 0);
            Axis.Core.Contracts.Parameter.Requires(smoothingFactor <= 1);

            this.smoothingFactor = smoothingFactor;
            Reset();
        }

        /// <summary>
        /// The latest frame rate.
        /// Will be zero in following cases:
        /// * No frames received since last <see cref="Reset"/>.
        /// * One frame received since last Reset.
        /// </summary>
        public double CurrentFrameRate => currentSecondsPerSample == 0.0 ? 0.0 : 1.0/currentSecondsPerSample;

        /// <summary>
        /// Update the the calculator with a new frame sampled at the given time.
        /// </summary>
        /// <param name="timestamp">The timestamp of the sample.</param>
        public void Append(DateTime timestamp)
        {
            // A real timestamp equal to DateTime.MinValue would also be treated as the first
            // sample.
            if (latestSampleTime == DateTime.MinValue)
            {
                // First image after reset => no rate reference available
                frameCounter = 1;
            }
            else
            {
                // frameCounter counts samples, so the second sample gives the first interval
                // (frameNumber 2).
                frameCounter++;

                var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);

                currentSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample,
                    frameCounter);
            }

            latestSampleTime = timestamp;
        }

        /// <summary>
        /// Evaluate the effect on frame rate from a new sample is recieved at the given time.
        /// Unlike <see cref="Append"/>,
        /// the calculator's internal state is NOT modified, rather only the hypothetical frame rate is returned.
        /// </summary>
        /// <param name="timestamp">The potential timestamp of a new sample.</param>
        /// <returns>The resulting frame rate if a sample were added at the given time.
        /// Returns zero if no sample has been received since the last <see cref="Reset"/>.</returns>
        public double EvaluateAppend(DateTime timestamp)
        {
            double newRate;
            // EvaluateAppend does not modify the calculator. After exactly one sample,
            // currentSecondsPerSample is 0 and the result is 1 / the new interval. An interval of
            // 0 gives infinity.
            if (latestSampleTime == DateTime.MinValue)
            {
                // No previous frame
                newRate = 0.0;
            }
            else
            {
                var secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);

                var localSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample, frameCounter + 1);

                // No zero check: a zero interval, or an average that evaluates to 0, yields
                // positive infinity.
                newRate = 1.0 / localSecondsPerSample;
            }

            return newRate;
        }

        /// <summary>
        /// Clears all history and starts from scratch.
        /// <remarks>Can be used if the stream is paused, as the sliding average 
        /// isn't clearing out itself.</remarks>
        /// </summary>
        public void Reset()
        {
            currentSecondsPerSample = 0;
            latestSampleTime = DateTime.MinValue;
            frameCounter = 0;
        }

        private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample,
            int frameNumber)
        {
            Axis.Core.Contracts.Parameter.Requires(frameNumber > 1);

            // Use true average for first N samples to quickly settle frame rate
            const int startupCount = 10;
            // For the first 9 intervals this is an exact running mean. Frame 3 with intervals 0.04
            // and 0.02 gives 0.5*0.02 + 0.5*0.04 = 0.03 s, which is about 33.3 fps.
            if (frameNumber <= startupCount)
            {
                var invFrameNumber = 1.0 / (frameNumber - 1);

                return invFrameNumber * secondsSinceLastSample +
                       (1.0 - invFrameNumber) * currentSecondsPerSample;
            }

            // IIR
            return smoothingFactor*secondsSinceLastSample
                   + (1.0 - smoothingFactor)*currentSecondsPerSample;
        }

        private double GetSecondsSinceLastSample(DateTime sampleTime)
        {
            // Negative if timestamps go backwards, and that pulls the average down.
            return (sampleTime - latestSampleTime).TotalSeconds;
        }
    }
}
