/*
 * Common root for recorder info results, holding the address that each subclass must pass in,
 * checked here for null.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Info
{
    public abstract class NvrInfoBase
    {
        protected NvrInfoBase(string address)
        {
            Parameter.RequiresNotNull(address);

            Address = address;
        }

        public string Address { get; }
    }
}
