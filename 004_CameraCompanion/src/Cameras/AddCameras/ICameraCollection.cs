/*
 * A list of item view models that raises both collection and property change notifications, so a
 * WPF view can bind to it. Lookups use one of two keys: address plus port for items reached
 * locally, or serial number, video source index or internet info for cameras from other sites.
 * Typed getters split the list by item kind, and FilterOn narrows it by a text.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface ICameraCollection : IList<IItemViewModel>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// The event carries SelectionStateChangedEventArgs. SelectedCameras yields camera items
        /// only, never password, invalid or discovered items.
        /// </summary>
        event System.EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged;
        IEnumerable<ICameraItemViewModel> SelectedCameras { get; }
        void Replace(IItemViewModel oldItem, IItemViewModel newItem);
        void InsertAtAppropriateIndex(IItemViewModel item);
        ICameraItemViewModel FindCameraItem(string address, uint port);
        ICameraItemViewModel FindCamera(string serialNumber, uint videoSourceIndex);
        IPasswordItemViewModel FindPasswordItem(string address, uint port);
        IInvalidItemViewModel FindInvalidItem(string address, uint port);
        IDiscoveredItemViewModel FindDiscoveredItem(string address, uint port);
        IDiscoveredItemViewModel FindDiscoveredInternetItem(InternetCameraInfo info);
        IInvalidItemViewModel FindInvalidInternetItem(string serialNumber);
        IEnumerable<ICameraItemViewModel> GetCameraItems();
        IEnumerable<IPasswordItemViewModel> GetPasswordItems();
        IEnumerable<IInvalidItemViewModel> GetInvalidItems();
        IEnumerable<IDiscoveredItemViewModel> GetDiscoveredItems();
        void FilterOn(string filterText);
    }
}
