/*
 * Holds one camera video source offered in the add-cameras list. The constructor copies the
 * discovery parameters, then takes its tooltip and starting name from the text service. When the
 * item is loaded, the snapshot is fetched on a thread-pool thread and turned into a frozen bitmap.
 * Status moves from SnapshotNotLoaded to Working, then to Ok or Error. On failure, a private flag
 * is set and a change notice for all properties is raised, so NoSnapshotVisibility, which has no
 * notice of its own, shows the missing-image state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq.Expressions;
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
using Axis.Vapix;
using CameraCompanion.Cameras.AddCameras.OtherSites;
using CameraCompanion.Cameras.CameraSnapshot;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.SecurityMode;

namespace CameraCompanion.Cameras.AddCameras
{
    internal class CameraItemViewModel : SelectableItemViewModelBase, ICameraItemViewModel
    {
        private readonly IFetchCameraItemSnapshotService fetchCameraItemSnapshotService;
        private bool noSnapshotAvailable;

        public CameraItemViewModel(CameraItemViewModelParameters parameters, IFetchCameraItemSnapshotService fetchCameraItemSnapshotService, ICameraItemTextService cameraItemTextService)
        {
            Parameter.RequiresNotNull(parameters);

            this.fetchCameraItemSnapshotService = fetchCameraItemSnapshotService;

            Address = parameters.Address;
            Port = parameters.SecurityModeInfo.Port;
            Credentials = parameters.NetworkCredential;
            SecurityModeInfo = parameters.SecurityModeInfo;
            VideoSourceIndex = parameters.VideoSourceIndex;
            VideoSourceCount = parameters.VideoSourceCount;
            HasPirSupport = parameters.HasPirSupport;
            SerialNumber = parameters.SerialNumber;
            ModelName = parameters.ModelName;
            IsMultipleViewDevice = parameters.IsMultipleViewDevice;
            IsOverview = parameters.IsOverview;
            FirmwareVersion = parameters.FirmwareVersion;
            LocalAddressInOriginalSite = parameters.LocalAddressInOriginalSite;
            ProductType = parameters.ProductType;
            IsAddedFromOtherSite = parameters.IsAddedFromOtherSite;

            // Starting from SnapshotNotLoaded is what lets FetchSnapshotAsync run its fetch; once
            // it has started, Status no longer matches and later loads skip the fetch.
            Status = CameraItemStatus.SnapshotNotLoaded;
            InternetCameraInfo = parameters.InternetCameraInfo;

            EditNameCommand = new RelayCommand(
                () =>
                    {
                        IsEditing = true;
                    });

            // The validator is registered before the constructor first assigns Name below.
            RegisterValidators(() => Name, new NullOrWhiteSpaceStringValidator());

            ToolTip = cameraItemTextService.GetToolTipText(Address, Port, SerialNumber, ModelName, VideoSourceIndex, VideoSourceCount);
            Name = cameraItemTextService.GetNameText(parameters.ViewAreaName, InternetCameraInfo, VideoSourceIndex, VideoSourceCount, SerialNumber);
        }

        public ICommand EditNameCommand { get; private set; }

        public bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly;
            }
            // Raises a change notice for every property rather than only this one, so all bindings
            // on the item refresh when the read-only state flips.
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

        public ImageSource? Source
        {
            get => Get<ImageSource?>();

            private set => Set(value);
        }

        public CameraItemStatus Status
        {
            get => Get<CameraItemStatus>();

            private set => Set(value);
        }

        public string ToolTip { get; }

        public string Address { get; }

        public int Port { get; }

        public SecurityModeInfo SecurityModeInfo { get; }

        public InternetCameraInfo? InternetCameraInfo { get; }

        public Visibility FilterVisibility
        {
            get => Get<Visibility>();

            set => Set(value);
        }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }

        public int VideoSourceCount { get; }

        public bool HasPirSupport { get; }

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

        public string? LocalAddressInOriginalSite { get; }

        public ProductType ProductType { get; }

        public bool IsAddedFromOtherSite { get; }

        public Visibility NoSnapshotVisibility
        {
            // Computed from the noSnapshotAvailable field and not stored, so it only refreshes
            // when NotifyAllPropertiesChanged is raised, as SetFailedImage does.
            get
            {
                return noSnapshotAvailable ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public override async Task OnLoadedAsync()
        {
            // Task.Run moves the network fetch and the image decoding off the calling thread;
            // Status and Source are therefore set from a thread-pool thread.
            await Task.Run(FetchSnapshotAsync);
        }

        /// <summary>
        /// These are the values the list filter matches against; Name is read at call time, so a
        /// renamed item filters by its new name.
        /// </summary>
        public object[] GetFilterableObjects()
        {
            return new object[]
            {
                Address, SerialNumber, ModelName, Name
            };
        }

        public override string ToString()
        {
            string addressAndPort = $"{Address}:{Port}";
            string serialNumberAndVideoSourceIndex = $"{SerialNumber} - {VideoSourceIndex}";

            // With a single anonymous object as the only argument, Join returns that object's own
            // text, for example "{ Name = Cam, serialNumberAndVideoSourceIndex = S1 - 0,
            // addressAndPort = host:80, ... }", and the comma separator is never placed.
            return string.Join(",", new { Name, serialNumberAndVideoSourceIndex, addressAndPort, ModelName, FirmwareVersion });
        }

        private async Task FetchSnapshotAsync()
        {
            if (Status == CameraItemStatus.SnapshotNotLoaded)
            {
                var connectionInfo = new ConnectionInfo(Address, SecurityModeInfo);
                Status = CameraItemStatus.Working;
                // The service returns null for an invalid source index, a VAPIX failure or an
                // unsupported format, so every failure ends in the Error branch below.
                Stream? stream = await fetchCameraItemSnapshotService.TryGetSnapshotAsync(connectionInfo, Credentials, VideoSourceIndex, VideoSourceCount);
                if (stream == null)
                {
                    SetFailedImage();
                    return;
                }

                SetImage(stream);
                // Status becomes Ok only after Source has been assigned, so anything reacting to
                // Ok already finds the image in place.
                Status = CameraItemStatus.Ok;
            }
        }

        private void SetImage(Stream snapshotStream)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = snapshotStream;
            image.EndInit();
            // Freezing makes the bitmap read-only and usable from the UI thread, even though it
            // was built on a thread-pool thread.
            image.Freeze();
            Source = image;
        }

        private void SetFailedImage()
        {
            noSnapshotAvailable = true;
            Status = CameraItemStatus.Error;
            NotifyAllPropertiesChanged();
        }
    }
}
