namespace CameraCompanion.Cameras.ImageSettings.Private.GroupInfo
{
    /// <summary>
    /// Marks the per-group information a group's plugin retrieves before the dialog opens
    /// (<see cref="Groups.PrivacyMask.GroupInfo.PrivacyMaskGroupInfo"/>,
    /// <see cref="Groups.FocusAndZoom.GroupInfo.FocusAndZoomGroupInfo"/>); parsers look it up by type in
    /// <see cref="IGroupInfoCache"/>.
    /// </summary>
    internal interface IGroupInfo
    {
    }
}
