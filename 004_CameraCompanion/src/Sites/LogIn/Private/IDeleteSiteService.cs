/*
 * Declares deleting a site by Guid id with a host view model, returning a bool.
 */
using Axis.UI.Mvvm;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.LogIn.Private {
    internal interface IDeleteSiteService {
        Task<bool> DeleteSiteAsync(Guid id, IViewModelBase host);
    }
}
