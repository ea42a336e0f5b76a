/*
 * Declares a single-instance password change that returns a list of results and raises
 * PasswordChanged. The enum lists the outcomes a change can have.
 */
using Axis.Core.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Access.Password {
    public enum ChangePasswordResultType { Ok, NoContact, CameraError, InvalidCredentials }

    [SingleInstance]
    public interface IChangePasswordService {

        event EventHandler<PasswordChangedEventArgs> PasswordChanged;
        bool IsPasswordProtected { get; }

        Task<IList<ChangePasswordResult>> ChangePasswordAsync(string newPassword);
    }
}
