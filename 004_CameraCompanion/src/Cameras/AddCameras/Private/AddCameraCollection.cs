/*
 * Maintains the list shown while adding cameras: the add-camera item first, then discovered,
 * password-protected, invalid and camera items, matched against each other by address and port or
 * by serial number. Each typed Add overload either rejects the new item, lets it take the place of
 * an earlier item for the same endpoint, or inserts it, and most changes are passed on to the
 * add-camera item. Selection is held within the per-site camera limit. The count of selected items
 * plus cameras already in the camera service is checked after adding a camera and on every
 * selection change, and unselected camera items are made read-only while the limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.Cameras.AddCameras.Items;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Sites;
using CameraCompanion.Configuration;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402: FileMayOnlyContainASingleClass", Justification = "Internal classes are allowed in the same file as their primary class.")]
    internal partial class AddCameraCollection : CameraCollection, IAddCameraCollection
    {
        private readonly ICameraService cameraService;
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;
        /// <summary>
        /// Added first by the constructor and told, through UpdateDiscoveredCamera or
        /// ReplaceDiscoveredCameras, about items inserted or replaced by the Add overloads.
        /// </summary>
        private readonly IAddCameraItemViewModel addCameraItem;
        /// <summary>
        /// Decides whether new camera items start out selected. It starts from the auto-select
        /// setting and is set by select-all. Deselect-all clears it while discovered items remain,
        /// and it is set again once no discovered items are left when a camera is added.
        /// </summary>
        private bool isSelectingDiscoveredCameras;

        public AddCameraCollection(IAddCameraItemViewModel addCameraItem, ICameraService cameraService, ICamerasPerSiteLimitService camerasPerSiteLimitService, IAutoSelectCameras autoSelectCameras)
        {
            this.addCameraItem = addCameraItem;
            this.cameraService = cameraService;
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
            // Each selection change re-checks the camera limit, so unselected camera items are
            // locked or unlocked.
            this.SelectedItemChanged += this.HandleSelectedItemChanged;
            this.isSelectingDiscoveredCameras = autoSelectCameras.Value;

            // Goes straight to the base collection, so the duplicate checks and
            // UpdateDiscoveredCamera are skipped for this item.
            base.Add(this.addCameraItem);
        }

        public bool RefreshSuggestedCredentials(string password)
        {
            Parameter.RequiresNotNull(password, nameof(password));

            return this.addCameraItem.RefreshSuggestedCredentials(password);
        }

        public bool Add(IDiscoveredItemViewModel newDiscoveredItem)
        {
            Parameter.RequiresNotNull(newDiscoveredItem, nameof(newDiscoveredItem));

            // An item without internet camera info is refused when any password, camera,
            // discovered or invalid item already uses its address and port.
            if (newDiscoveredItem.InternetCameraInfo is null)
            {
                if (this.FindPasswordItem(newDiscoveredItem.Address, newDiscoveredItem.Port) != null ||
                    this.FindCameraItem(newDiscoveredItem.Address, newDiscoveredItem.Port) != null ||
                    this.FindDiscoveredItem(newDiscoveredItem.Address, newDiscoveredItem.Port) != null ||
                    this.FindInvalidItem(newDiscoveredItem.Address, newDiscoveredItem.Port) != null)
                {
                    return false;
                }
            }

            // An internet camera is matched by its internet info against discovered items, or by
            // serial number against invalid items. It replaces the match in place with Replace, so
            // the add-camera item is not notified.
            if (newDiscoveredItem.InternetCameraInfo != null)
            {
                var discoveredInternetItem = this.FindDiscoveredInternetItem(newDiscoveredItem.InternetCameraInfo);
                if (discoveredInternetItem != null)
                {
                    this.Replace(discoveredInternetItem, newDiscoveredItem);
                    return true;
                }

                var existingInvalidInternetItem = this.FindInvalidInternetItem(newDiscoveredItem.InternetCameraInfo.SerialNumber);
                if (existingInvalidInternetItem != null)
                {
                    this.Replace(existingInvalidInternetItem, newDiscoveredItem);
                    return true;
                }
            }

            this.AddAndUpdateItem(newDiscoveredItem);
            return true;
        }

        public bool Add(IPasswordItemViewModel newPasswordItem)
        {
            Parameter.RequiresNotNull(newPasswordItem, nameof(newPasswordItem));

            // A discovered item at the same endpoint does not block a password item; it is
            // replaced by it below.
            if (this.FindPasswordItem(newPasswordItem.Address, newPasswordItem.Port) != null ||
                this.FindCameraItem(newPasswordItem.Address, newPasswordItem.Port) != null ||
                this.FindInvalidItem(newPasswordItem.Address, newPasswordItem.Port) != null)
            {
                return false;
            }

            var discoveredItem = this.FindDiscoveredItem(newPasswordItem.Address, newPasswordItem.Port);
            // ReplaceAndUpdateItem returns false when no discovered item was found, and the
            // password item is then inserted instead.
            if (!this.ReplaceAndUpdateItem(discoveredItem, newPasswordItem))
            {
                this.AddAndUpdateItem(newPasswordItem);
                Log.Info($"Added password protected camera: {newPasswordItem}");
            }

            return true;
        }

        [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "New methods are added after the method they refactor")]
        public bool Add(ICameraItemViewModel newCameraItem)
        {
            Parameter.RequiresNotNull(newCameraItem, nameof(newCameraItem));

            // Refused when the site already holds this serial and video source but it is not among
            // the displayed serials, or when the endpoint is marked invalid.
            if (this.DoesSiteContainCamera(newCameraItem) || this.FindInvalidItem(newCameraItem.Address, newCameraItem.Port) != null)
            {
                return false;
            }

            var existingCameraItem = this.FindCamera(newCameraItem.SerialNumber, newCameraItem.VideoSourceIndex);
            // The same camera at the same endpoint is a duplicate. The same camera at a different
            // endpoint is handled below.
            if (existingCameraItem != null && existingCameraItem.Address == newCameraItem.Address && existingCameraItem.Port == newCameraItem.Port)
            {
                return false;
            }

            // The discovered or password placeholder at the new endpoint, or null when there is
            // none.
            var itemToReplace = this.BuildDiscoveredOrPasswordItem(newCameraItem);

            // The camera is already listed under another endpoint. It keeps its selection, the
            // placeholder at the new endpoint is removed, and the older camera item is the one
            // replaced. Example: a camera listed at address A is now reported at address B. B's
            // discovered item is removed and A's camera item gives way to the new one.
            if (existingCameraItem != null)
            {
                newCameraItem.IsSelected = existingCameraItem.IsSelected;
                this.Remove(itemToReplace);
                itemToReplace = existingCameraItem;
            }
            else
            {
                var isMaximumCameraCountReached = this.IsMaximumCameraCountReached(); // Must be read before including the new camera.
                // Preselected only when the flag is on, the limit is not reached and
                // CanPreSelectCamera allows it. It is read-only when the limit was already
                // reached.
                newCameraItem.IsSelected = this.isSelectingDiscoveredCameras && !isMaximumCameraCountReached && CanPreSelectCamera(newCameraItem);
                newCameraItem.IsReadOnly = isMaximumCameraCountReached;
                // With no discovered items left, preselection is turned back on for later cameras.
                if (!this.GetDiscoveredItems().Any())
                {
                    this.isSelectingDiscoveredCameras = true;
                }
            }

            if (!this.ReplaceAndUpdateItem(itemToReplace, newCameraItem))
            {
                this.AddAndUpdateItem(newCameraItem);
            }

            // Checked again after inserting, because a preselected camera may have brought the
            // count up to the limit.
            if (this.IsMaximumCameraCountReached())
            {
                this.DisallowSelectingMoreCameras();
            }

            return true;
        }

        public bool Add(IInvalidItemViewModel newInvalidItem)
        {
            Parameter.RequiresNotNull(newInvalidItem, nameof(newInvalidItem));

            // An invalid item is refused when a camera or invalid item already uses the endpoint.
            if (this.FindCameraItem(newInvalidItem.Address, newInvalidItem.Port) != null ||
                this.FindInvalidItem(newInvalidItem.Address, newInvalidItem.Port) != null)
            {
                return false;
            }

            var passwordItem = this.FindPasswordItem(newInvalidItem.Address, newInvalidItem.Port);
            if (passwordItem != null)
            {
                // A password item is replaced without notifying the add-camera item, unlike the
                // discovered item below.
                this.Replace(passwordItem, newInvalidItem);
                return true;
            }

            var discoveredItem = this.FindDiscoveredItem(newInvalidItem.Address, newInvalidItem.Port);
            if (this.ReplaceAndUpdateItem(discoveredItem, newInvalidItem))
            {
                return true;
            }

            this.AddAndUpdateItem(newInvalidItem);
            Log.Info($"Added invalid item with address: {newInvalidItem.Address}:{newInvalidItem.Port}");
            return true;
        }

        public bool ReplaceAndUpdateItem(IItemViewModel oldItem, IItemViewModel newItem)
        {
            // Null means there was nothing to replace, so callers fall back to AddAndUpdateItem.
            if (oldItem is null)
            {
                return false;
            }

            this.Replace(oldItem, newItem);
            // The add-camera item first gets the whole collection, then the new item.
            this.addCameraItem.ReplaceDiscoveredCameras(this);
            this.addCameraItem.UpdateDiscoveredCamera(newItem);

            return true;
        }

        public void CleanUpCameras()
        {
            // Enumerates a ToList snapshot because items are removed while looping.
            foreach (var invalidItem in this.GetInvalidItems().ToList())
            {
                if (invalidItem.InternetCameraInfo is null)
                {
                    this.Remove(invalidItem);
                }
            }

            foreach (var discoveredItem in this.GetDiscoveredItems().ToList())
            {
                if (discoveredItem.InternetCameraInfo is null)
                {
                    this.Remove(discoveredItem);
                }
                else
                {
                    // Discovered internet cameras are kept and reconnected without waiting;
                    // FailOnFaulted is attached to the task.
                    RefreshItemAsync(discoveredItem).FailOnFaulted();
                }
            }
        }

        public void SelectDeselectAllCameraItems()
        {
            // Selects when no selected camera is visible under the filter, which includes when
            // nothing is selected. Otherwise deselects. Example: one visible selected camera leads
            // to deselect-all.
            if (this.SelectedCameras.All(camera => camera.FilterVisibility != Visibility.Visible))
            {
                Log.Info("Selecting all camera items.");
                this.SelectAllCameraItems();
                return;
            }

            Log.Info("Deselecting all camera items.");
            this.DeselectAllCameraItems();
        }

        void ICollection<IItemViewModel>.Add(IItemViewModel item)
        {
            // The explicit interface Add skips the duplicate and replacement rules of the typed
            // overloads.
            base.Add(item);
        }

        bool ICollection<IItemViewModel>.Remove(IItemViewModel item)
        {
            return this.Remove(item);
        }

        private bool DoesSiteContainCamera(ICameraItemViewModel cameraItemViewModel)
        {
            // True only when the serial is not displayed in this list and the camera service holds
            // a camera with the same serial and video source index.
            return !this.displayedSerialNumbers.Contains(cameraItemViewModel.SerialNumber) && this.cameraService.Cameras.Contains(c => c.SerialNumber == cameraItemViewModel.SerialNumber && c.VideoSourceIndex == cameraItemViewModel.VideoSourceIndex);
        }

        private void SelectAllCameraItems()
        {
            foreach (var camera in this.GetCameraItems().ToArray())
            {
                // The limit is checked before each selection, so selection stops once it is
                // reached. An early stop leaves the preselection flag unchanged.
                if (this.IsMaximumCameraCountReached())
                {
                    return;
                }

                if (camera.FilterVisibility == Visibility.Visible)
                {
                    // Only cameras visible under the current filter are selected.
                    camera.IsSelected = true;
                }
            }

            this.isSelectingDiscoveredCameras = true;
        }

        private void HandleSelectedItemChanged(object sender, SelectionStateChangedEventArgs e)
        {
            if (e.Action == SelectionAction.Selected)
            {
                this.OnItemsSelected();
            }

            if (e.Action == SelectionAction.Deselected)
            {
                this.OnItemsDeselected();
            }
        }

        private void OnItemsSelected()
        {
            if (this.IsMaximumCameraCountReached())
            {
                this.DisallowSelectingMoreCameras();
            }
        }

        private void OnItemsDeselected()
        {
            if (!this.IsMaximumCameraCountReached())
            {
                this.AllowSelectingMoreCameras();
            }
        }

        private void DeselectAllCameraItems()
        {
            foreach (var camera in this.GetCameraItems().ToArray())
            {
                // Read-only cameras keep their state, as do cameras hidden by the filter.
                if (camera.FilterVisibility == Visibility.Visible && !camera.IsReadOnly)
                {
                    camera.IsSelected = false;
                }
            }

            if (this.GetDiscoveredItems().Any())
            {
                // Since discovery is still in progress, and it may be needed after adding a password item, it is not allowed to deselect all permanently.
                this.isSelectingDiscoveredCameras = false;
            }
        }

        /// <summary>
        /// Example: 3 selected items and 5 cameras already in the service pass 8 to the limit
        /// service.
        /// </summary>
        private bool IsMaximumCameraCountReached()
        {
            var selectedCameraCount = this.SelectedCameras.Count() + this.cameraService.Cameras.Count;
            return this.camerasPerSiteLimitService.CameraLimitReached(selectedCameraCount);
        }

        private void DisallowSelectingMoreCameras()
        {
            this.SetUnselectedCamerasReadOnly(true);
        }

        private void AllowSelectingMoreCameras()
        {
            this.SetUnselectedCamerasReadOnly(false);
        }

        private void SetUnselectedCamerasReadOnly(bool value)
        {
            // Only unselected cameras whose read-only state differs are touched; selected cameras
            // are never locked or unlocked here.
            foreach (var camera in this.GetCameraItems().Where(camera => !camera.IsSelected && camera.IsReadOnly != value))
            {
                camera.IsReadOnly = value;
            }
        }

        private void AddAndUpdateItem(IItemViewModel newItem)
        {
            // Unlike Replace, this places the item by the collection's ordering, then notifies the
            // add-camera item.
            this.InsertAtAppropriateIndex(newItem);
            
            if (newItem is ICameraItemViewModel)
            {
                Log.Info("Added camera with address {0}:{1}", newItem.Address, newItem.Port);
            }
            
            this.addCameraItem.UpdateDiscoveredCamera(newItem);
        }

        private IItemViewModel BuildDiscoveredOrPasswordItem(ICameraItemViewModel cameraItem)
        {
            // A discovered item takes priority over a password item; the result is null when
            // neither exists at the endpoint.
            return this.FindDiscoveredItem(cameraItem.Address, cameraItem.Port) ?? this.FindPasswordItem(cameraItem.Address, cameraItem.Port) as IItemViewModel;
        }

        private static async Task RefreshItemAsync(IDiscoveredItemViewModel item)
        {
            // The status is written only after the connection attempt finishes.
            item.Status = await item.ConnectAsync();
        }
    }
}
