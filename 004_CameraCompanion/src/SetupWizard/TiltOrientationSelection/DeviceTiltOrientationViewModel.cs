/*
 * Represents one physical device on the tilt orientation page. It holds the user's mount choice
 * (ceiling, wall or desk) and loads a small preview snapshot when its row loads. The snapshot
 * state drives three visibilities: progress while waiting, a failure notice, or the image. Each
 * choice setter raises change notifications for every property, so TiltOrientation and the parent
 * page's navigation check pick up the new choice.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;

namespace CameraCompanion.SetupWizard.TiltOrientationSelection
{
    internal class DeviceTiltOrientationViewModel : ViewModelBase, IDeviceTiltOrientationViewModel
    {
        /// <summary>
        /// The preview always comes from the first video source, even on devices with several.
        /// </summary>
        private const int FirstVideoSourceIndex = 0;

        private readonly ICameraSnapshotService cameraSnapshotService;
        private readonly IToVapixDeviceConverter vapixDeviceConverter;
        /// <summary>
        /// Previews are requested at 320 by 240 pixels.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);
        /// <summary>
        /// Set only when fetching or decoding fails. Together with Snapshot, it picks which of the
        /// three visibility states shows.
        /// </summary>
        private bool snapshotFailed;

        public DeviceTiltOrientationViewModel(
            TiltOrientationDevice tiltOrientationDevice,
            ICameraSnapshotService cameraSnapshotService,
            IToVapixDeviceConverter vapixDeviceConverter)
        {
            this.TiltOrientationDevice = tiltOrientationDevice;
            this.cameraSnapshotService = cameraSnapshotService;
            this.vapixDeviceConverter = vapixDeviceConverter;
        }

        public ImageSource Snapshot { get => Get<ImageSource>(); private set => Set(value); }

        /// <summary>
        /// The spinner shows only while neither a snapshot nor a failure has been recorded.
        /// </summary>
        public Visibility ProgressVisibility => snapshotFailed || Snapshot != null ? Visibility.Hidden : Visibility.Visible;

        public Visibility SnapshotFailedVisibility => snapshotFailed ? Visibility.Visible : Visibility.Hidden;

        public Visibility SnapshotVisibility => Snapshot != null ? Visibility.Visible : Visibility.Hidden;

        public TiltOrientationDevice TiltOrientationDevice { get; }

        public bool IsCeilingSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);
                // Raising notifications for all properties refreshes TiltOrientation and lets the
                // parent page re-evaluate CanNavigateToNext.
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsWallSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsDeskSelected
        {
            get => Get<bool>();
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public string CameraNames => string.Join(Environment.NewLine, TiltOrientationDevice.CameraNames);

        /// <summary>
        /// Flags are checked in ceiling, wall, desk order, so if more than one is true the first
        /// one wins. With none selected the result is NotApplicable, which keeps the page from
        /// being left.
        /// </summary>
        public Devices.TiltOrientations.TiltOrientation TiltOrientation
        {
            get
            {
                if (IsCeilingSelected)
                {
                    return Devices.TiltOrientations.TiltOrientation.Ceiling;
                }

                if (IsWallSelected)
                {
                    return Devices.TiltOrientations.TiltOrientation.Wall;
                }

                if (IsDeskSelected)
                {
                    return Devices.TiltOrientations.TiltOrientation.Desk;
                }

                return Devices.TiltOrientations.TiltOrientation.NotApplicable;
            }
        }

        public override async Task OnLoadedAsync()
        {
            // This conversion sits outside the try, so its exceptions are not caught here and
            // reach the caller.
            var vapixDevice = await this.vapixDeviceConverter.ToVapixVideoSourceAsync(this.TiltOrientationDevice.Device, FirstVideoSourceIndex)
                .ConfigureAwait(true);

            try
            {
                var snapshotStream = await this.cameraSnapshotService.GetSnapshotAsync(
                        vapixDevice,
                        CancellationToken.None,
                        this.snapshotResolution,
                        false,
                        false)
                    .ConfigureAwait(true);

                // An image format WPF cannot decode surfaces as NotSupportedException, which is
                // handled below.
                var snapshot = new BitmapImage();
                snapshot.BeginInit();
                snapshot.StreamSource = snapshotStream;
                snapshot.EndInit();
                // Freezing makes the bitmap immutable, so bindings can use it from any thread.
                snapshot.Freeze();
                this.Snapshot = snapshot;
            }
            catch (VapixException e)
            {
                Log.Warn("Failed to get image from {0}:{1}, {2}", vapixDevice.Address, vapixDevice.Port, e);
                this.snapshotFailed = true;
            }
            catch (NotSupportedException e)
            {
                Log.Info("Invalid image format {0}", e);
                this.snapshotFailed = true;
            }

            // Raised after both outcomes, because snapshotFailed is a plain field that raises no
            // notification of its own.
            this.NotifyAllPropertiesChanged();
        }
    }
}
