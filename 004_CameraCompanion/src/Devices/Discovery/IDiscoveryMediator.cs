using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using System.Reactive.Subjects;
using System;

namespace CameraCompanion.Devices.Discovery
{
    /// <summary>
    /// The members of <see cref="CameraCompanion.Devices.Discovery.Private.DiscoveryMediator"/> that its callers use.
    /// </summary>
    public interface IDiscoveryMediator
    {
        IObservable<DiscoveredDevice> BonjourDeviceDiscovered { get; }

        void OnDiscoveredBonjourDevice(DiscoveredDevice discoveredDevice);
    }
}
