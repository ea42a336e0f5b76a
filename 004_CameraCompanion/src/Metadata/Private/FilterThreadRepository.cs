/*
 * Keeps one metadata filter thread per device serial number in a concurrent dictionary, so calls
 * may come from different threads.
 */
namespace CameraCompanion.Metadata.Private
{
    using System.Collections.Concurrent;
    using System.Linq;
    using Axis.MediaStreaming;

    internal class FilterThreadRepository : IFilterThreadRepository
    {
        private readonly ConcurrentDictionary<string, IFilterThread> deviceMetadataStreams =
            new ConcurrentDictionary<string, IFilterThread>();

        /// <summary>
        /// Returns null when nothing is stored for the serial number.
        /// </summary>
        public IFilterThread GetFilterThread(string serialNumber)
        {
            this.deviceMetadataStreams.TryGetValue(serialNumber, out var filterThread);
            return filterThread;
        }

        public void StoreFilterThread(string serialNumber, IFilterThread filterThread)
        {
            this.deviceMetadataStreams.AddOrUpdate(serialNumber, filterThread);
        }

        public void RemoveFilterThread(string serialNumber)
        {
            this.deviceMetadataStreams.TryRemove(serialNumber, out var _);
        }

        /// <summary>
        /// Scans every entry comparing by reference and returns null when the thread is not stored.
        /// If one thread sits under two serials, enumeration order decides which comes back.
        /// </summary>
        public string TryGetDeviceSerial(IFilterThread filterThread)
        {
            return this.deviceMetadataStreams.FirstOrDefault(kvp => kvp.Value == filterThread).Key;
        }
    }
}
