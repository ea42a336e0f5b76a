/*
 * Declares running a sync or async action only if the site limit is not reached, with a host view
 * model passed along.
 */
using Axis.UI.Mvvm;
using System;
using System.Threading.Tasks;

namespace CameraCompanion.Sites {
    internal interface ISiteLimitService {
        void InvokeIfSiteLimitNotReached(Action action, IViewModelBase hostViewModel);
        Task InvokeIfSiteLimitNotReachedAsync(Func<Task> asyncAction, IViewModelBase hostViewModel);
    }
}
