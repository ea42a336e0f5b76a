/*
 * Extends the camera list with the changes made while adding cameras. Each item kind has its own
 * Add overload, and each overload returns a bool. It also offers replacing an item, cleanup,
 * selecting or deselecting all items, refresh, and showing only the cameras with the given serial
 * numbers.
 */
using CameraCompanion.Cameras.AddCameras.Items;

namespace CameraCompanion.Cameras.AddCameras
{
    internal interface IAddCameraCollection : ICameraCollection
    {
        bool RefreshSuggestedCredentials(string password);
        bool Add(IDiscoveredItemViewModel newDiscoveredItem);
        bool Add(IPasswordItemViewModel newPasswordItem);
        bool Add(ICameraItemViewModel newCameraItem);
        bool Add(IInvalidItemViewModel newInvalidItem);
        bool ReplaceAndUpdateItem(IItemViewModel oldItem, IItemViewModel newItem);
        void CleanUpCameras();
        void SelectDeselectAllCameraItems();
        void Refresh();
        void DisplayCamerasWithSerialNumber(System.Collections.Generic.IEnumerable<string> serialNumbers);
    }
}
