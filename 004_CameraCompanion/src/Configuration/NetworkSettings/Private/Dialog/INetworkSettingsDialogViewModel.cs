/*
 * Declares the read-only values a network settings dialog yields: a DHCP flag, plus static
 * address, subnet mask and router as strings.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Configuration.NetworkSettings.Private.Dialog
{
    internal interface INetworkSettingsDialogViewModel : IExtendedDialogViewModelBase
    {
        bool UseDhcp { get; }

        string StaticIpAddress { get; }

        string SubnetMask { get; }

        string DefaultRouter { get; }
    }
}
