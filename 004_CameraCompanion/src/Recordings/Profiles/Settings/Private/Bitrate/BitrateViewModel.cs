/*
 * Exposes the live bitrate of one video as a bindable property while the view is loaded. OnLoaded
 * subscribes twice to the shared data-rate stream, filtered by this VideoId, and OnUnloaded
 * disposes both subscriptions. Nonzero rates are sampled once per second and converted from bytes
 * to bits. A zero rate resets Bitrate at once, without waiting for sampling.
 */
using CameraCompanion.Media.StreamingSessions;
using Axis.UI.Mvvm;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class BitrateViewModel : ViewModelBase, IBitrateViewModel
    {
        /// <summary>
        /// CurrentDataRate is treated as bytes per second; for example, 125,000 B/s becomes
        /// 1,000,000 bit/s.
        /// </summary>
        private const double ByteToBitFactor = 8;
        private readonly VideoId videoId;
        private readonly IObservableDataRate observableDataRate;
        private IDisposable observableDataRateSubscription;
        private IDisposable observableDataRateResetSubscription;

        public BitrateViewModel(VideoId videoId, IObservableDataRate observableDataRate)
        {
            this.videoId = videoId;
            this.observableDataRate = observableDataRate;
        }

        public double Bitrate
        {
            get { return Get<double>(); }
            private set { Set(value); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            
            // Sample passes on only the latest matching value in each one-second window, so rapid
            // updates cause at most one property change per second.
            observableDataRateSubscription = observableDataRate
                                                .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate > 0)
                                                .Sample(TimeSpan.FromSeconds(1))
                                                .Select(dataRate => dataRate.CurrentDataRate * ByteToBitFactor)
                                                .Subscribe(bitrate => Bitrate = bitrate);

            // Zero readings use their own unsampled subscription, so the display clears
            // immediately instead of on the next sample tick.
            observableDataRateResetSubscription = observableDataRate
                                                .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate == 0)
                                                .Subscribe(bitrate => Bitrate = 0);
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            
            observableDataRateSubscription?.Dispose();
            observableDataRateResetSubscription?.Dispose();
        }
    }
}
