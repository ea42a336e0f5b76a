/*
 * Declares showing a progress dialog for a task. Overloads differ in whether a host view model is
 * given and whether the task yields a value. Only the value overloads accept an isResultSuccess
 * predicate. Error message, predicate, progress notifier and cancel action all default to null.
 * ShowProgressDialog is the single void form and takes no notifier or cancel action.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Threading;
using Axis.UI.Mvvm;

namespace CameraCompanion.Common.UI.Progress
{
    internal interface IProgressService
    {
        Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null);

        Task<T> ShowProgressDialogAsync<T>(Task<T> task, string title, string description, string errorMessage = null, Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null);

        Task ShowProgressDialogAsync(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null);

        Task ShowProgressDialogAsync(Task task, string title, string description, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null);

        void ShowProgressDialog(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null);
    }
}
