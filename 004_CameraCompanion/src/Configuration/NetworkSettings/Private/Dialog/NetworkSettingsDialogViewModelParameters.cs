/*
 * Immutable carrier of the network values read from a device, handed to the dialog view model's
 * constructor. A null or blank current address is rejected, as is a null static address, mask or
 * router. Empty strings for those last three are accepted.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Dialog
{
    internal class NetworkSettingsDialogViewModelParameters
    {
        public NetworkSettingsDialogViewModelParameters(string currentIpv4Address,
                                                        bool useDhcp,
                                                        string initialStaticIpAddress,
                                                        string subnetMask,
                                                        string defaultRouter)
        {
            Parameter.RequiresNotNullOrWhiteSpace(currentIpv4Address);
            Parameter.RequiresNotNull(initialStaticIpAddress);
            Parameter.RequiresNotNull(subnetMask);
            Parameter.RequiresNotNull(defaultRouter);

            CurrentIpv4Address = currentIpv4Address;
            UseDhcp = useDhcp;
            InitialStaticIpAddress = initialStaticIpAddress;
            SubnetMask = subnetMask;
            DefaultRouter = defaultRouter;
        }

        /// <summary>
        /// The address the device is reached at now, separate from the configured static address
        /// shown for editing.
        /// </summary>
        public string CurrentIpv4Address { get; }

        public bool UseDhcp { get; }

        public string InitialStaticIpAddress { get; }

        public string SubnetMask { get; }

        public string DefaultRouter { get; }
    }
}
