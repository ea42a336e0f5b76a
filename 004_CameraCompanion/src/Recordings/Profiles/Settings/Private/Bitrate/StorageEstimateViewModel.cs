/*
 * Estimates how much storage one video stream would use per day from its live data rate, and
 * updates a bindable kilobyte figure while the view is loaded. The shared stream is filtered by
 * VideoId and split into two paths: a sampled path for nonzero rates and an immediate reset path
 * for zero. The sampling interval comes from the injected IStorageSampleTimeProvider.
 */
using CameraCompanion.Media.StreamingSessions;
using Axis.UI.Mvvm;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageEstimateViewModel : ViewModelBase, IStorageEstimateViewModel
    {
        /// <summary>
        /// 86,400 seconds; the current rate is assumed to hold for the whole day.
        /// </summary>
        private const double SecondsPerDay = 24 * 60 * 60;
        
        private readonly VideoId videoId;
        private readonly IObservableDataRate observableDataRate;
        private readonly IStorageSampleTimeProvider storageSampleTimeProvider;
        private IDisposable calculateSubscription;
        private IDisposable resetSubscription;
        
        public StorageEstimateViewModel(VideoId videoId, IObservableDataRate observableDataRate, IStorageSampleTimeProvider storageSampleTimeProvider)
        {
            this.videoId = videoId;
            this.observableDataRate = observableDataRate;
            this.storageSampleTimeProvider = storageSampleTimeProvider;
        }
        
        public double EstimatedStoragePerDayInKilobytes
        {
            get { return Get<double>(); }
            private set { Set(value); }
        }
        
        public override void OnLoaded()
        {
            base.OnLoaded();

            // Each interval passes on the last nonzero rate seen in it; an interval with no
            // matching update emits nothing, so the estimate keeps its previous value.
            calculateSubscription =
                observableDataRate
                    .Where(dataRate => dataRate.VideoId.Equals(videoId) && !(dataRate.CurrentDataRate == 0.0))
                    .Sample(storageSampleTimeProvider.SampleTime)
                    .Select(dataRate => dataRate.CurrentDataRate)
                    .Subscribe(CalculateEstimatedStoragePerDay);

            resetSubscription = observableDataRate
                .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate == 0.0)
                .Subscribe(datarate => { EstimatedStoragePerDayInKilobytes = 0.0; });
        }

        public override void OnUnloaded()
        {
            calculateSubscription?.Dispose();
            resetSubscription?.Dispose();
        }

        /// <summary>
        /// The input is bytes per second. For example, 125,000 B/s × 86,400 s = 10,800,000,000
        /// bytes, and dividing by 1024 gives 10,546,875 KB per day.
        /// </summary>
        private void CalculateEstimatedStoragePerDay(double bitrateInBytes)
        {
            var bytesPerDay = bitrateInBytes * SecondsPerDay;
            var kilobytesPerDay = bytesPerDay / 1024.0;
            EstimatedStoragePerDayInKilobytes = kilobytesPerDay;
        }
    }
}
