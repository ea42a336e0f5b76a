/*
 * Shows one camera video source in the add-cameras list, together with its snapshot. The
 * constructor copies fixed device data from CameraItemParameters. It builds the tooltip and
 * display name through ICameraItemTextService, and it requires Name to be non-blank. When the view
 * loads, OnLoadedAsync runs FetchSnapshotAsync on a thread-pool task. That method moves Status
 * from SnapshotNotLoaded to Working and asks IFetchCameraItemSnapshotService for a stream. It then
 * either decodes the stream into a frozen bitmap for Source and sets Ok, or flags the snapshot as
 * unavailable and sets Error. Because work starts only from SnapshotNotLoaded, later loads do not
 * fetch again.
 */
namespace CameraCompanion.Cameras.AddCameras.Items
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.UI.Mvvm;
    using Axis.UI.Mvvm.Validation;
    using AddCameras.OtherSites;
    using Devices.Cache;
    using Devices.DeviceConnection;
    using Devices.ProductInfo;
    using Properties;

    internal class CameraItemViewModel : SelectableItemViewModelBase, ICameraItemViewModel
    {
        private readonly IFetchCameraItemSnapshotService fetchCameraItemSnapshotService;
        /// <summary>
        /// Backs NoSnapshotVisibility. Only SetFailedImage sets it, and nothing clears it.
        /// </summary>
        private bool noSnapshotAvailable;

        public CameraItemViewModel(CameraItemParameters parameters,
            IFetchCameraItemSnapshotService fetchCameraItemSnapshotService,
            ICameraItemTextService cameraItemTextService)
        {
            Parameter.RequiresNotNull(parameters);
            this.fetchCameraItemSnapshotService = fetchCameraItemSnapshotService;
            ConnectionInfo = parameters.ConnectionInfo;
            // ConnectionInfo.Port is cast to uint because the text service and ToString take the
            // port in that form.
            Port = (uint)parameters.ConnectionInfo.Port;
            Credentials = parameters.NetworkCredential;
            VideoSourceIndex = parameters.VideoSourceIndex;
            VideoSourceCount = parameters.VideoSourceCount;
            SerialNumber = parameters.SerialNumber;
            ModelName = parameters.ModelName;
            IsMultipleViewDevice = parameters.IsMultipleViewDevice;
            IsOverview = parameters.IsOverview;
            FirmwareVersion = parameters.FirmwareVersion;
            LocalAddressInOriginalSite = parameters.LocalAddressInOriginalSite;
            ProductType = parameters.ProductType;
            IsAddedFromOtherSite = parameters.IsAddedFromOtherSite;
            DeviceCapabilities = parameters.DeviceCapabilities;
            IsManuallyAdded = parameters.IsManuallyAdded;
            // SnapshotNotLoaded is the only state in which FetchSnapshotAsync does any work, so
            // the item must start here for its first load to fetch.
            Status = CameraItemStatus.SnapshotNotLoaded;
            InternetCameraInfo = parameters.InternetCameraInfo;

            EditNameCommand = new RelayCommand(() => IsEditing = true);

            RegisterValidators(() => Name,
                new NullOrWhiteSpaceStringValidator());
            // Address reads ConnectionInfo, so this must run after ConnectionInfo is assigned. The
            // tooltip is computed once and never refreshed.
            ToolTip = cameraItemTextService.GetToolTipText(Address, Port, SerialNumber, ModelName, VideoSourceIndex, VideoSourceCount);
            // This is only the initial name. The user can change it while editing, which
            // EditNameCommand turns on.
            Name = cameraItemTextService.GetNameText(parameters.ViewAreaName, InternetCameraInfo, VideoSourceIndex, VideoSourceCount, SerialNumber);
        }

        public ICommand EditNameCommand { get; }

        public bool IsReadOnly
        {
            get => base.IsReadOnly;
            // Raises change notifications for every property, not just this one, so all bindings
            // that depend on read-only state refresh together.
            set
            {
                base.IsReadOnly = value;
                NotifyAllPropertiesChanged();
            }
        }

        public string Name
        {
            get => Get<string>();
            set => Set(value);
        }

        public ImageSource Source
        {
            get => Get<ImageSource>();
            private set => Set(value);
        }

        public CameraItemStatus Status
        {
            get => Get<CameraItemStatus>();
            private set => Set(value);
        }

        public string ToolTip { get; }

        public string Address => ConnectionInfo.Address;

        public uint Port { get; }

        public bool IsManuallyAdded { get; }

        public ConnectionInfo ConnectionInfo { get; }

        public InternetCameraInfo InternetCameraInfo { get; }

        public Visibility FilterVisibility
        {
            get => Get<Visibility>();
            set => Set(value);
        }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }

        public int VideoSourceCount { get; }

        public DeviceCapabilities DeviceCapabilities { get; }

        public string SerialNumber { get; }

        public string FirmwareVersion { get; }

        public string ModelName { get; }

        public bool IsMultipleViewDevice { get; }

        public bool IsOverview { get; }

        public bool IsEditing
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string LocalAddressInOriginalSite { get; }

        public ProductType ProductType { get; }

        public bool IsAddedFromOtherSite { get; }

        /// <summary>
        /// Computed from a field, so it has no change notification of its own. SetFailedImage
        /// refreshes it by notifying all properties.
        /// </summary>
        public Visibility NoSnapshotVisibility => noSnapshotAvailable ? Visibility.Visible : Visibility.Collapsed;

        public override async Task OnLoadedAsync()
        {
            // Task.Run keeps the network request and its continuation off the UI thread. Status
            // and Source are therefore set from a background thread.
            await Task.Run(FetchSnapshotAsync);
        }

        public object[] GetFilterableObjects()
        {
            // The list filter matches against these values, including the current, possibly
            // edited, Name.
            return new object[]
            {
                Address,
                SerialNumber,
                ModelName,
                Name
            };
        }

        public override string ToString()
        {
            var addressAndPort = Address + ":" + Port;
            var serialNumberAndVideoSource = SerialNumber + " - " + VideoSourceIndex;
            return string.Join(",", new[] { Name, serialNumberAndVideoSource, addressAndPort, ModelName, FirmwareVersion });
        }

        private async Task FetchSnapshotAsync()
        {
            if (Status == CameraItemStatus.SnapshotNotLoaded)
            {
                Log.Info($"Fetching snapshot for {SerialNumber}, {Name}, {ConnectionInfo}");
                Status = CameraItemStatus.Working;
                var stream = await fetchCameraItemSnapshotService.TryGetSnapshotAsync(
                    ConnectionInfo,
                    Credentials,
                    VideoSourceIndex,
                    VideoSourceCount);

                // A null stream means the fetch service could not produce a snapshot; it has
                // already logged why.
                if (stream == null)
                {
                    SetFailedImage();
                    return;
                }

                // SetImage handles decode failures itself, so Status becomes Ok whether or not
                // Source was assigned.
                SetImage(stream);
                Status = CameraItemStatus.Ok;
            }
        }

        private void SetImage(Stream snapshotStream)
        {
            try
            {
                // BeginInit/EndInit decode the image from the stream. Freeze makes the bitmap
                // immutable, so the UI thread can use it even though it was created on the fetch
                // thread.
                var myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.StreamSource = snapshotStream;
                myBitmapImage.EndInit();
                myBitmapImage.Freeze();
                Source = myBitmapImage;
            }
            catch (NotSupportedException ex)
            {
                Log.Error($"Failed to fetch snapshot for {SerialNumber}, {ConnectionInfo}, {ex.Message}");
            }
        }

        private void SetFailedImage()
        {
            // Notifying all properties is what makes the UI pick up NoSnapshotVisibility, since
            // that property depends on this field.
            noSnapshotAvailable = true;
            Status = CameraItemStatus.Error;
            NotifyAllPropertiesChanged();
        }
    }
}
