/*
 * One camera from an internet site that can be checked. It holds the site and its name, serial,
 * video source index, external address and port, host name, display name and the underlying camera
 * model, and it can be filtered and compared for equality.
 */
using System;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Sites.InternetSites.Models;
using Axis.UI.Mvvm;

namespace CameraCompanion.Cameras.AddCameras.OtherSites
{
    internal interface IInternetCameraViewModel : IFilterable, IEquatable<IInternetCameraViewModel>
    {
        bool IsChecked { get; set; }
        InternetSite Site { get; }
        string SiteName { get; }
        string Serial { get; }
        uint VideoSourceIndex { get; }
        string ExternalAddress { get; }
        uint ExternalPort { get; }
        string HostName { get; }
        string Name { get; }
        InternetCamera Camera { get; }
    }
}
