namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using Axis.Core.Contracts;

    /// <summary>
    /// Base class for different NVR types.
    /// </summary>
    public abstract class NvrInfoBase
    {
        /// <summary> Initializes a new instance of the <see cref="NvrInfoBase"/> class.</summary>
        /// <param name="address"> The address.</param>
        protected NvrInfoBase(string address)
        {
            // Only null is rejected; an empty or blank address is accepted unless a subclass
            // checks further.
            Parameter.RequiresNotNull(address, nameof(address));

            this.Address = address;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        public string Address { get; }
    }
}
