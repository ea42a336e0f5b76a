/*
 * Holds the add-cameras list of item view models on a selectable concurrent collection. It places
 * new items, looks them up by serial number, by address and port, or by internet camera info, and
 * hides items that fail a text filter. Lookups and selection queries go through the OfType
 * helpers, so each one sees only items of a single interface kind. Filtering sets each item's
 * FilterVisibility in place rather than removing items, so the collection's contents do not
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Cameras.AddCameras.OtherSites;

namespace CameraCompanion.Cameras.AddCameras
{
    class CameraCollection : ConcurrentSelectableCollection<IItemViewModel>, ICameraCollection
    {
        /// <summary>
        /// Hides the base member with new and forwards subscriptions to the base SelectionChanged
        /// event, so handlers attached under either name receive the same notifications.
        /// </summary>
        public new event EventHandler<SelectionStateChangedEventArgs> SelectedItemChanged
        {
            add { base.SelectionChanged += value; }
            remove { base.SelectionChanged -= value; }
        }

        public IEnumerable<ICameraItemViewModel> SelectedCameras
        {
            get
            {
                // Deferred query: selection state is read again each time the result is
                // enumerated, not captured when the property is read.
                return from camera in GetCameraItems()
                       where camera.IsSelected
                       select camera;
            }
        }

        public void InsertAtAppropriateIndex(IItemViewModel item)
        {
            // Partner camera detection
            if (item.InternetCameraInfo != null || item.IsManuallyAdded)
            {
                // Partner cameras and manually added cameras are added last in the list
                InsertAfterFirstItem(item);
            }
            else
            {
                AddAfter(item, c => c.SerialNumber);
            }
        }

        public ICameraItemViewModel FindCamera(string serialNumber, uint videoSourceIndex)
        {
            return GetCameraItems().FirstOrDefault(c => c.SerialNumber == serialNumber && c.VideoSourceIndex == videoSourceIndex);
        }

        public ICameraItemViewModel FindCameraItem(string address, uint port)
        {
            // An item on port 443 matches any requested port at the same address. For example,
            // port 80 finds items at that address on 80 or 443. The first match in collection
            // order wins, and the three lookups below use the same rule.
            return GetCameraItems().FirstOrDefault(c => c.Address == address && (c.Port == port || c.Port == 443));
        }

        public IPasswordItemViewModel FindPasswordItem(string address, uint port)
        {
            return GetPasswordItems().FirstOrDefault(c => c.Address == address && (c.Port == port || c.Port == 443));
        }

        public IInvalidItemViewModel FindInvalidItem(string address, uint port)
        {
            return GetInvalidItems().FirstOrDefault(c => c.Address == address && (c.Port == port || c.Port == 443));
        }

        public IDiscoveredItemViewModel FindDiscoveredItem(string address, uint port)
        {
            return GetDiscoveredItems().FirstOrDefault(c => c.Address == address && (c.Port == port || c.Port == 443));
        }

        public IDiscoveredItemViewModel FindDiscoveredInternetItem(InternetCameraInfo info)
        {
            // Items without internet camera info are skipped. A match needs both serial number and
            // video source index to equal those in info, which must not be null.
            return GetDiscoveredItems().FirstOrDefault(c => c.InternetCameraInfo != null && c.InternetCameraInfo.SerialNumber == info.SerialNumber &&
                c.InternetCameraInfo.VideoSourceIndex == info.VideoSourceIndex);
        }

        public IInvalidItemViewModel FindInvalidInternetItem(string serialNumber)
        {
            // Matches on serial number alone, so an item for any video source of that internet
            // camera is found.
            return GetInvalidItems().FirstOrDefault(c => c.InternetCameraInfo != null && c.InternetCameraInfo.SerialNumber == serialNumber);
        }

        public IEnumerable<ICameraItemViewModel> GetCameraItems()
        {
            // Cast required here since Enumerable.Cast doesn't work on IRemoveLimitedObservableCollection.
            return this.OfType<ICameraItemViewModel>();
        }

        public IEnumerable<IPasswordItemViewModel> GetPasswordItems()
        {
            // Cast required here since Enumerable.Cast doesn't work on IRemoveLimitedObservableCollection.
            return this.OfType<IPasswordItemViewModel>();
        }

        public IEnumerable<IInvalidItemViewModel> GetInvalidItems()
        {
            // Cast required here since Enumerable.Cast doesn't work on IRemoveLimitedObservableCollection.
            return this.OfType<IInvalidItemViewModel>();
        }

        public IEnumerable<IDiscoveredItemViewModel> GetDiscoveredItems()
        {
            // Cast required here since Enumerable.Cast doesn't work on IRemoveLimitedObservableCollection.
            return this.OfType<IDiscoveredItemViewModel>();
        }

        public void FilterOn(string filterText)
        {
            foreach (var item in this)
            {
                FilterItem(filterText, item);
            }
        }

        /// <summary>
        /// Check if a camera is possible to select.
        /// </summary>
        /// <returns> True if it is possible to select (and auto select) a camera. </returns>
        protected static bool CanPreSelectCamera(ICameraItemViewModel cameraItem)
        {
            // Example: a source of a multiple view device that is not the overview and has no
            // internet info gives false. The same source with internet info, or the overview
            // source, gives true.
            return cameraItem.InternetCameraInfo != null ||
                cameraItem.IsOverview ||
                !cameraItem.IsMultipleViewDevice;
        }

        /// <summary>
        /// Explicit interface implementations route ICollection calls to this class's own Add and
        /// Remove.
        /// </summary>
        void ICollection<IItemViewModel>.Add(IItemViewModel item)
        {
            Add(item);
        }

        bool ICollection<IItemViewModel>.Remove(IItemViewModel item)
        {
            return Remove(item);
        }

        private static void FilterItem(string filterText, IItemViewModel itemViewModel)
        {
            // A null, empty or whitespace filter shows every item.
            if (string.IsNullOrWhiteSpace(filterText))
            {
                itemViewModel.FilterVisibility = Visibility.Visible;
                return;
            }

            // Example: filterable objects {"Lobby", null, 80} join to "Lobby 80", so filter "lob"
            // keeps the item visible and "hall" collapses it.
            string objectsToBeEvaluated = ObjectsToString(itemViewModel.GetFilterableObjects());

            itemViewModel.FilterVisibility = ContainsSubstring(objectsToBeEvaluated, filterText) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool ContainsSubstring(string text, string keyword)
        {
            // Items with no filterable text never match a non-blank filter, so they are collapsed.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Case-insensitive search with invariant culture rules, so results do not depend on
            // the user's locale.
            return System.Globalization.CultureInfo.InvariantCulture.CompareInfo
                    .IndexOf(text, keyword, System.Globalization.CompareOptions.IgnoreCase) != -1;
        }

        private static string ObjectsToString(IEnumerable<object> objects)
        {
            if (objects == null)
            {
                return string.Empty;
            }

            // Null entries are dropped before joining, so they add neither text nor extra
            // separators.
            var stringObjects = objects.Where(o => o != null).Select(o => o.ToString()).ToArray();
            return string.Join(" ", stringObjects);
        }
    }
}
