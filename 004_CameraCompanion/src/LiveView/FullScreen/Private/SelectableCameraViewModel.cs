/*
 * Presents one camera as an entry in a selectable list. The select command, or setting IsSelected
 * to true, raises IsSelectedChanged.
 */
using System;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class SelectableCameraViewModel : ViewModelBase, ISelectableCameraViewModel
    {
        private readonly Cameras.Camera camera;
        private readonly ICommand selectCameraCommand;

        public SelectableCameraViewModel(Cameras.Camera camera)
        {
            Parameter.RequiresNotNull(camera);
            selectCameraCommand = new RelayCommand(SelectCamera);
            this.camera = camera;
        }

        public event EventHandler<SelectedStateChangedEventArgs> IsSelectedChanged;

        public string CameraName
        {
            get { return Camera.Name; }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // Only setting true raises the event, and it does so even when the value was
                // already true. Setting false raises nothing.
                if (value)
                {
                    OnSelectableItemSelected();
                }
            }
        }

        public ICommand SelectCameraCommand
        {
            get { return selectCameraCommand; }
        }

        public Cameras.Camera Camera
        {
            get { return camera; }
        }

        protected virtual void OnSelectableItemSelected()
        {
            RaiseEvent(IsSelectedChanged);
        }

        private void RaiseEvent(EventHandler<SelectedStateChangedEventArgs> handler)
        {
            if (handler != null)
            {
                // The action is read from IsSelected at raise time, so calls coming from the
                // setter report Selected.
                handler(this,
                    new SelectedStateChangedEventArgs(IsSelected
                        ? SelectionAction.Selected
                        : SelectionAction.Deselected));
            }
        }

        private void SelectCamera()
        {
            // This guard stops repeated use of the command from raising the event again.
            if (!IsSelected)
            {
                IsSelected = true;
            }
        }
    }
}
