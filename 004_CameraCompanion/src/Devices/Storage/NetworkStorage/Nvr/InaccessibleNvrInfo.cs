namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr
{
    using Axis.Core.Contracts;

    /// <summary>
    /// An inaccessible NVR.
    /// </summary>
    public class InaccessibleNvrInfo : NvrInfoBase
    {
        /// <summary> Initializes a new instance of the <see cref="InaccessibleNvrInfo"/> class.</summary>
        /// <param name="address"> The address.</param>
        public InaccessibleNvrInfo(string address)
            : base(address)
        {
        }
    }
}
