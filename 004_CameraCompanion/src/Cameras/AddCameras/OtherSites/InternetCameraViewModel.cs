/*
 * Presents one camera of an internet site as a checkable, filterable list row, reading its display
 * values straight from the wrapped camera and site. Every assignment to IsChecked calls the update
 * callback handed in through the parameters.
 */
namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    using Axis.Core.Contracts;
    using Axis.UI.Mvvm;
    using CameraCompanion.Sites.InternetSites;
    using System;

    internal class InternetCameraViewModel : ViewModelBase, IInternetCameraViewModel, IFilterable, IEquatable<IInternetCameraViewModel>
    {
        private readonly Action updateAction;
    
        public InternetCameraViewModel(InternetCameraViewModelParameters parameters)
        {
            Parameter.RequiresNotNull(parameters);

            this.Camera = parameters.Camera;
            this.updateAction = parameters.UpdateAction;
            this.Site = parameters.Site;
        }

        public bool IsChecked
        {
            get { return this.Get<bool>(nameof(this.IsChecked)); }
            set
            {
                this.Set(value, nameof(this.IsChecked));
                // Invoked after Set, so the callback sees the new value. It runs on every
                // assignment, whether or not the value changed.
                this.updateAction.Invoke();
            }
        }

        public string ToolTip => Properties.Resources.InternetCameraViewModel_ToolTip.FormatUI(this.Name, this.Camera.SerialNumber, this.SiteName);

        public InternetSite Site { get; }
        public string SiteName => this.Site.Name;
        public string ExternalAddress => this.Camera.ExternalAddress.ToString();
        public string HostName => this.Camera.HostName;
        public string Name => this.Camera.Name;
        public Sites.InternetSites.Models.InternetCamera Camera { get; }
        /// <summary>
        /// A camera without an external port reports 0.
        /// </summary>
        public uint ExternalPort => this.Camera.ExternalPort ?? 0;
        public string Serial => this.Camera.SerialNumber;
        public uint VideoSourceIndex => this.Camera.VideoSource;

        public object[] GetFilterableObjects()
        {
            // The values offered for filtering are the site name, camera name and serial number.
            return new object[] {this.Site.Name, this.Camera.Name, this.Serial};
        }

        public bool Equals(IInternetCameraViewModel other)
        {
            if (other == null)
            {
                return false;
            }

            // Equal when serial, video source index and site Id all match. The serial comparison
            // here is case-sensitive, unlike the service's case-insensitive checks, and a null
            // site on both sides compares equal.
            return Serial.Equals(other.Serial) &&
                   VideoSourceIndex.Equals(other.VideoSourceIndex) &&
                   string.Equals(Site?.Id, other.Site?.Id);
        }
    }
}
