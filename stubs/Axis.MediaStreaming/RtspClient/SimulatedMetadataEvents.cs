// Stand-in for the maker's Axis.MediaStreaming library: the event side of a simulated camera. Whoever simulates a
// device (the Axis.Vapix stand-in, whose devices send the events of their state changes, or a test) publishes event
// documents for its address; every open metadata stream to that address delivers them in order, after the device's
// initial state when it opened.
namespace Axis.MediaStreaming.RtspClient
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    public static class SimulatedMetadataEvents
    {
        private static readonly object SyncRoot = new object();
        private static readonly List<Subscription> Subscriptions = new List<Subscription>();

        static SimulatedMetadataEvents()
        {
            Axis.Vapix.Simulation.SimulatedDevice.EventSent += (device, document) => Publish(device.Address, document);
        }

        /// <summary>Hands the event document to every open metadata stream of the address; returns how many took it.</summary>
        public static int Publish(string address, string eventDocument)
        {
            lock (SyncRoot)
            {
                var count = 0;
                foreach (var subscription in Subscriptions)
                {
                    if (string.Equals(subscription.Address, address, StringComparison.OrdinalIgnoreCase))
                    {
                        subscription.Queue.Add(eventDocument);
                        count++;
                    }
                }

                return count;
            }
        }

        internal static Subscription Subscribe(Axis.Vapix.Simulation.SimulatedDevice device)
        {
            var subscription = new Subscription(device.Address);
            lock (SyncRoot)
            {
                // Taken while no event is published: a change announced before is in the initial state, one after reaches the stream.
                Subscriptions.Add(subscription);
                device.InitialEvents().ForEach(subscription.Queue.Add);
            }

            return subscription;
        }

        internal sealed class Subscription : IDisposable
        {
            public Subscription(string address)
            {
                Address = address;
            }

            public string Address { get; }

            public BlockingCollection<string> Queue { get; } = new BlockingCollection<string>();

            public bool TryTake(out string document, System.Threading.CancellationToken ct)
            {
                try
                {
                    document = Queue.Take(ct);
                    return true;
                }
                catch (OperationCanceledException)
                {
                    document = null;
                    return false;
                }
            }

            public void Dispose()
            {
                lock (SyncRoot)
                {
                    Subscriptions.Remove(this);
                }
            }
        }
    }
}
