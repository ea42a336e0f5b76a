/*
 * Relays devices found through Bonjour to any number of subscribers through a single Rx subject.
 * Producers push devices in with OnDiscoveredBonjourDevice, and consumers subscribe to
 * BonjourDeviceDiscovered.
 */
using System;
using System.Reactive.Subjects;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;

namespace CameraCompanion.Devices.Discovery.Private
{
    [SingleInstance]
    internal class DiscoveryMediator : IDiscoveryMediator, IDisposable
    {
        private readonly Subject<DiscoveredDevice> bonjourDeviceSubject = new Subject<DiscoveredDevice>();
       
        public IObservable<DiscoveredDevice> BonjourDeviceDiscovered => bonjourDeviceSubject;

        public void OnDiscoveredBonjourDevice(DiscoveredDevice discoveredDevice)
        {
            Parameter.RequiresNotNull(discoveredDevice);
            // Subscribers are notified synchronously on the caller's thread. After Dispose, the Rx
            // subject rejects further calls.
            bonjourDeviceSubject.OnNext(discoveredDevice);
        }

        public void Dispose()
        {
            bonjourDeviceSubject.Dispose();
        }
    }
}
