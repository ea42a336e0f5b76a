using System;

namespace CameraCompanion.Devices.IOPorts
{
    /// <summary>
    /// Describes an IO constraints.
    /// </summary>
    public class IOPort
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IOPort"/> class.
        /// </summary>
        /// <param name="portIndex">Index of the port.</param>
        /// <param name="isInput">if set to <c>true</c> [is input].</param>
        /// <param name="isConfigurable">if set to <c>true</c> [is configurable].</param>
        /// <param name="usage">The usage or the name of the port.</param>
        /// <param name="pulseTime">The time for the pulse between 10ms and 10s defined on port.</param>
        public IOPort(int portIndex, bool isInput, bool isConfigurable, string usage, TimeSpan pulseTime)
        {
            // Pulse time is stored unvalidated; the documented 10 ms to 10 s range is not enforced
            // here.
            this.PortIndex = portIndex;
            this.IsInput = isInput;
            this.IsConfigurable = isConfigurable;
            this.Usage = usage;
            this.PulseTime = pulseTime;
        }

        /// <summary>
        /// Gets the index of the port.
        /// </summary>
        /// <value>
        /// The index of the port.
        /// </value>
        public int PortIndex { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is input.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is input; otherwise, <c>false</c>.
        /// </value>
        public bool IsInput { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is output.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is output; otherwise, <c>false</c>.
        /// </value>
        public bool IsOutput => !this.IsInput;

        /// <summary>
        /// Gets a value indicating whether this instance is configurable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is configurable; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfigurable { get; }

        /// <summary>
        /// Gets the usage.
        /// </summary>
        /// <value>
        /// The usage.
        /// </value>
        public string Usage { get; }

        /// <summary>
        /// Gets the value for the pulse time of IOPort .
        /// </summary>
        /// <value>
        /// The pulse time.
        /// </value>
        public TimeSpan PulseTime { get; }

        /// <summary>
        /// Gets the value for the pulse time rounded of IOPort value in second .
        /// </summary>
        /// <value>
        /// The pulse time in seconds.
        /// </value>
        public uint PulseTimeInSeconds => (uint)Math.Round(this.PulseTime.TotalSeconds, 0);
    }
}
