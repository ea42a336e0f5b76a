/*
 * Estimates a data rate in bytes per second from timestamped sample sizes by exponentially
 * smoothing both the time between samples and the size of each sample. The smoothing factor starts
 * at the initial value and drops by 0.01 on each append while it is above the lowest value, so
 * history weighs more as samples accumulate. Append updates the state, EvaluateAppend computes the
 * rate a sample would produce without storing anything, and Reset restores the starting state.
 */
using System;
using Axis.Core.Contracts;

namespace CameraCompanion.Media.Streaming.Private
{
    internal class DataRateCalculator : IDataRateCalculator
    {
        private const double DefaultInitialSmoothingFactor = 0.3;
        private const double DefaultLowestSmoothingFactor = 0.01;
        private const double SmoothingFactorDecreaseStep = 0.01;

        private readonly double initialSmoothingFactor;
        private readonly double lowestSmoothingFactor;
        /// <summary>
        /// Weight given to the newest sample; the rest of the weight stays with the smoothed
        /// history.
        /// </summary>
        private double smoothingFactor;
        private double currentSecondsPerSample;
        private double currentBytesPerSample;
        /// <summary>
        /// DateTime.MinValue means no sample has been appended yet.
        /// </summary>
        private DateTime latestSampleTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRateCalculator"/> class.
        /// </summary>
        public DataRateCalculator()
                : this(DefaultInitialSmoothingFactor, DefaultLowestSmoothingFactor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRateCalculator"/> class.
        /// </summary>
        public DataRateCalculator(double initialSmoothingFactor, double lowestSmoothingFactor)
        {
            // Keeping both factors within 0 to 1 keeps the weights w and 1 - w non-negative.
            Parameter.Requires(initialSmoothingFactor >= 0);
            Parameter.Requires(lowestSmoothingFactor >= 0);
            Parameter.Requires(initialSmoothingFactor <= 1);
            Parameter.Requires(lowestSmoothingFactor <= 1);

            this.initialSmoothingFactor = initialSmoothingFactor;
            this.lowestSmoothingFactor = lowestSmoothingFactor;

            Reset();
        }

        /// <summary>
        /// Gets the current data rate.
        /// </summary>
        public double CurrentDataRate
        {
            get
            {
                // Stays 0 until a second sample arrives with a different timestamp. For example, a
                // smoothed 3000 bytes per 0.1 s gives 30000.
                if (currentSecondsPerSample != 0)
                {
                    return currentBytesPerSample / currentSecondsPerSample;
                }

                return 0;
            }
        }

        /// <summary>
        /// Adds a data point.
        /// </summary>
        public void Append(DateTime timestamp, int sizeInBytes)
        {
            // The first sample only records its time; its size is not counted.
            if (latestSampleTime == DateTime.MinValue)
            {
                currentBytesPerSample = 0;
            }
            else if (currentSecondsPerSample == 0)
            {
                //If this is the second time a sample is added, initialize the smoothened time and data using the time and data diff
                currentSecondsPerSample = GetSecondsSinceLastSample(timestamp);
                // The smoothed size starts from 0 here. With the default factor already lowered to
                // 0.29, a 1000-byte sample gives 290 bytes. If this sample has the same timestamp
                // as the last one, the interval stays 0 and the next append takes this branch
                // again.
                currentBytesPerSample = CalculateCurrentDataPerSample(sizeInBytes);
            }
            else
            {
                double secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                // Example with factor 0.28: a previous 0.04 s and a new 0.05 s give 0.28*0.05 +
                // 0.72*0.04 = 0.0428 s.
                currentSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample);
                currentBytesPerSample = CalculateCurrentDataPerSample(sizeInBytes);
            }

            // Stored only after the interval has been measured against the previous time.
            latestSampleTime = timestamp;

            // Runs on every append, including the first.
            DecreaseSmoothingFactor();
        }

        /// <summary>
        /// Evaluate a new sample.
        /// </summary>
        public double EvaluateAppend(DateTime timestamp, int sizeInBytes)
        {
            // Follows the same three cases as Append but keeps every result in locals, so the
            // calculator's state is unchanged.
            if (latestSampleTime == DateTime.MinValue)
            {
                return 0;
            }
            else if (currentSecondsPerSample == 0)
            {
                double secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                return CalculateCurrentDataPerSample(sizeInBytes) / secondsSinceLastSample;
            }
            else
            {
                double secondsSinceLastSample = GetSecondsSinceLastSample(timestamp);
                // This local hides the field, which leaves the stored interval untouched.
                double currentSecondsPerSample = CalculateCurrentSecondsPerSample(secondsSinceLastSample);
                return CalculateCurrentDataPerSample(sizeInBytes) / currentSecondsPerSample;
            }
        }

        /// <summary>
        /// Resets the calculator.
        /// </summary>
        public void Reset()
        {
            smoothingFactor = initialSmoothingFactor;
            currentSecondsPerSample = 0;
            currentBytesPerSample = 0;
            latestSampleTime = DateTime.MinValue;
        }

        private void DecreaseSmoothingFactor()
        {
            // With the defaults the factor reaches the floor after roughly 29 appends.
            if (smoothingFactor > lowestSmoothingFactor)
            {
                // Each time a sample is added, decrease the smoothing factor, to support convergence to an average over time
                smoothingFactor -= SmoothingFactorDecreaseStep;
            }
        }

        private double CalculateCurrentSecondsPerSample(double secondsSinceLastSample)
        {
            // A weighted blend of the new interval and the smoothed one; for example, 0.3*0.05 +
            // 0.7*0.04 = 0.043.
            return (smoothingFactor * secondsSinceLastSample) + ((1 - smoothingFactor) * currentSecondsPerSample);
        }

        private double GetSecondsSinceLastSample(DateTime sampleTime)
        {
            return (sampleTime - latestSampleTime).TotalSeconds;
        }

        private double CalculateCurrentDataPerSample(int size)
        {
            return (smoothingFactor * size) + ((1 - smoothingFactor) * currentBytesPerSample);
        }
    }
}
