using System;

namespace CameraCompanion.Media.Streaming.Private
{
    /// <summary>
    /// For calculating the weighted data rate of data over time.
    /// </summary>
    internal interface IDataRateCalculator
    {
        /// <summary>
        /// The data rate since the last reset.
        /// </summary>
        double CurrentDataRate { get; }

        /// <summary>
        /// Append information to the data rate calculation.
        /// </summary>
        /// <param name="timestamp">The time the data was sent or received.</param>
        /// <param name="sizeInBytes">The size of the data in bytes.</param>
        void Append(DateTime timestamp, int sizeInBytes);

        /// <summary>
        /// Append the data and return what the data rate would be after this append.
        /// </summary>
        /// <param name="timestamp">The time the data was sent or received.</param>
        /// <param name="sizeInBytes">The size of the data in bytes.</param>
        /// <returns>The data rate in bits per second.</returns>
        double EvaluateAppend(DateTime timestamp, int sizeInBytes);
        
        /// <summary>
        /// Reset the data rate calculation. 
        /// </summary>
        void Reset();
    }

}
