/*
 * View model contract for an add-user dialog: a read-only contact list, a settable invite email
 * and a settable user-to-add record, with change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Axis.UI.Mvvm;
using CameraCompanion.NorraRia.Users;

namespace CameraCompanion.Sites.PelleTro.Private
{
    internal interface IAddUserDialogViewModel : IExtendedDialogViewModelBase, INotifyPropertyChanged
    {
        IReadOnlyList<NorraRiaUser> Contacts { get; }
        string InviteEmail { get; set; }
        AddNorraRiaUserInfo UserToAdd { get; set; }
    }
}
