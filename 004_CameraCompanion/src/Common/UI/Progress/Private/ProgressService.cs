/*
 * Shows a progress dialog while a task runs and closes it when the task ends. Each entry point
 * validates its arguments and builds a dialog view model through the injected factory. It then
 * attaches a continuation that goes through the dispatcher to close the dialog and possibly show
 * an error message box, and finally opens the dialog through the view service. The async overloads
 * all funnel into one private generic method. That method also forwards progress events to the
 * dialog and hands the task's outcome to a TaskCompletionSource, which it awaits.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

namespace CameraCompanion.Common.UI.Progress.Private
{
    class ProgressService : IProgressService
    {
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Invoked by CreateProgressDialogViewModel once per dialog shown.
        /// </summary>
        private readonly Func<IProgressDialogViewModel> progressViewModelProvider;
        private readonly IViewService viewService;

        public ProgressService(
            IViewService viewService,
            IDispatcherService dispatcherService,
            Func<IProgressDialogViewModel> progressViewModelProvider)
        {
            this.viewService = viewService;
            this.dispatcherService = dispatcherService;
            this.progressViewModelProvider = progressViewModelProvider;
        }

        /// <summary>
        /// Synchronous variant: the dialog is always indeterminate with no cancel action. The error
        /// box is shown whenever the task faults, and that check does not depend on errorMessage.
        /// </summary>
        public void ShowProgressDialog(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null)
        {
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            Parameter.RequiresNotNull(task, nameof(task));
            Parameter.RequiresNotNullOrWhiteSpace(title, nameof(title));
            Parameter.RequiresNotNullOrWhiteSpace(description, nameof(description));

            // true makes the dialog indeterminate, and null means it has no cancel action.
            IProgressDialogViewModel dialogViewModel = CreateProgressDialogViewModel(title, description, true, null);

            // The continuation is attached before the dialog opens, and ContinueWith also runs for
            // a task that has already finished, so the dialog always gets a close request.
            task.ContinueWith(
                t =>
                {
                    // Closing the dialog and showing a message box touch UI objects, so they go
                    // through the dispatcher instead of running on the continuation's thread.
                    dispatcherService.DispatchOnUIThread(() =>
                    {
                        // Closes the dialog
                        dialogViewModel.DialogResultCommand.Execute(true);

                        if (t.IsFaulted)
                        {
                            ShowErrorMessage(hostViewModel, title, errorMessage);
                        }
                    });
                }).Canceled(
                () =>
                {
                    Log.Info("Task was canceled.");
                }, null).FailOnFaulted();

            // Opened only after the continuation is wired, so the task's completion cannot be
            // missed.
            viewService.ShowDialog<ProgressDialog>(hostViewModel, dialogViewModel);
        }

        /// <summary>
        /// Wraps the task with TypedTaskFromTask so it can reuse the generic path. The success
        /// predicate accepts every result, so only faults and cancellation count as failures.
        /// </summary>
        public async Task ShowProgressDialogAsync(IViewModelBase hostViewModel, Task task, string title, string description, string errorMessage = null,
            IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
        {
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            Parameter.RequiresNotNull(task, nameof(task));
            Parameter.RequiresNotNullOrWhiteSpace(title, nameof(title));
            Parameter.RequiresNotNullOrWhiteSpace(description, nameof(description));

            await ShowProgressDialogAsync(hostViewModel, task.TypedTaskFromTask(), title, description, _ => true, errorMessage, progressNotifier, cancelAction);
        }

        public async Task ShowProgressDialogAsync(Task task, string title, string description, string errorMessage = null,
            IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
        {
            Parameter.RequiresNotNull(task, nameof(task));
            Parameter.RequiresNotNullOrWhiteSpace(title, nameof(title));
            Parameter.RequiresNotNullOrWhiteSpace(description, nameof(description));

            // T is fixed to object and the host is null, so the private method shows the dialog
            // and any error box without an owner.
            await ShowProgressDialogAsync<object>(null, task.TypedTaskFromTask(), title, description, _ => true, errorMessage, progressNotifier, cancelAction);
        }

        public async Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> task, string title, string description, string errorMessage = null,
            Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
        {
            Parameter.RequiresNotNull(hostViewModel, nameof(hostViewModel));
            Parameter.RequiresNotNull(task, nameof(task));
            Parameter.RequiresNotNullOrWhiteSpace(title, nameof(title));
            Parameter.RequiresNotNullOrWhiteSpace(description, nameof(description));

            // A null predicate is replaced here so that every completed result counts as success.
            if (isResultSuccess == null)
            {
                isResultSuccess = _ => true;
            }

            await ShowProgressDialogAsync(hostViewModel, task, title, description, isResultSuccess, errorMessage, progressNotifier, cancelAction);

            // Returns the task's own result; if the task faulted or was canceled, awaiting it
            // throws.
            return await task;
        }

        public async Task<T> ShowProgressDialogAsync<T>(Task<T> task, string title, string description, string errorMessage = null,
            Func<T, bool> isResultSuccess = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)

        {
            Parameter.RequiresNotNull(task, nameof(task));
            Parameter.RequiresNotNullOrWhiteSpace(title, nameof(title));
            Parameter.RequiresNotNullOrWhiteSpace(description, nameof(description));

            // Same defaulting as the hosted overload: a missing predicate accepts every result.
            if (isResultSuccess == null)
            {
                isResultSuccess = _ => true;
            }

            // A null host makes the private method use the ownerless ShowDialog and ShowMessageBox
            // calls.
            await ShowProgressDialogAsync(null, task, title, description, isResultSuccess, errorMessage, progressNotifier, cancelAction);

            return await task;
        }

        private async Task<T> ShowProgressDialogAsync<T>(IViewModelBase hostViewModel, Task<T> task, string title, string description,
            Func<T, bool> isResultSuccess, string errorMessage = null, IProgressNotifier<double> progressNotifier = null, Action cancelAction = null)
        {
            var resultTaskSource = new TaskCompletionSource<T>();
            // Without a notifier the dialog is indeterminate; with one, it shows the values
            // forwarded to ProgressValue.
            var progressViewModel = CreateProgressDialogViewModel(title, description, progressNotifier == null, cancelAction);

            // ContinueWith could be called even if the task is already done, so we only have to check the continuation task
            task.ContinueWith(t =>
            {
                dispatcherService.DispatchOnUIThread(() =>
                {
                    // Closes the dialog
                    progressViewModel.DialogResultCommand.Execute(true);
                    // Errors are reported only when a message was supplied and the task was not
                    // canceled. On a fault the || short-circuits, so t.Result is never read on a
                    // faulted task. Example: with isResultSuccess r => r and a task returning
                    // false, the message box appears.
                    if (errorMessage != null && !t.IsCanceled)
                    {
                        if (t.IsFaulted || !isResultSuccess(t.Result))
                        {
                            ShowErrorMessage(hostViewModel, title, errorMessage);
                        }
                    }
                    // Runs after the close and any error box have returned, so awaiting callers
                    // resume only once that UI work is done.
                    resultTaskSource.TrySetOutcome(task);
                });
            }).FailOnFaulted();

            // Subscribed before the dialog opens so that progress reported while it is shown
            // reaches the view model.
            var progressHandler = CreateHandlerAndRegisterForNewProgress(progressNotifier, progressViewModel);

            if (hostViewModel != null)
            {
                viewService.ShowDialog<ProgressDialog>(hostViewModel, progressViewModel);
            }
            else
            {
                viewService.ShowDialog<ProgressDialog>(progressViewModel);
            }
            // Unsubscribed once ShowDialog returns, so the notifier no longer points at this
            // dialog's view model.
            UnregisterForNewProgress(progressNotifier, progressHandler);

            // The source, not the task, is awaited, so the method finishes only after the
            // continuation's dispatched work has completed.
            return await resultTaskSource.Task;
        }

        /// <summary>
        /// Uses the host as owner when there is one and an ownerless box otherwise; both use an OK
        /// button and an error icon.
        /// </summary>
        private void ShowErrorMessage(IViewModelBase hostViewModel, string title, string errorMessage)
        {
            if (hostViewModel == null)
            {
                viewService.ShowMessageBox(errorMessage, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else
            {
                viewService.ShowMessageBox(hostViewModel, errorMessage, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A new call to the factory on every request, then title, description, indeterminate mode
        /// and cancel action are copied in.
        /// </summary>
        private IProgressDialogViewModel CreateProgressDialogViewModel(string title, string description, bool isIndeterminate, Action cancelAction)
        {
            var dialogViewModel = progressViewModelProvider();
            dialogViewModel.Title = title;
            dialogViewModel.Description = description;
            dialogViewModel.IsIndeterminate = isIndeterminate;
            dialogViewModel.CancelAction = cancelAction;
            return dialogViewModel;
        }

        /// <summary>
        /// Returns the handler even when progressNotifier is null, so the caller can pass it
        /// straight to UnregisterForNewProgress, which skips null notifiers.
        /// </summary>
        private static EventHandler<EventArgs<double>> CreateHandlerAndRegisterForNewProgress(IProgressNotifier<double> progressNotifier,
            IProgressDialogViewModel dialogViewModel)
        {
            EventHandler<EventArgs<double>> progressHandler = (sender, e) =>
                                                                  {
                                                                      dialogViewModel.ProgressValue = e.Data;
                                                                  };
            if (progressNotifier != null)
            {
                progressNotifier.NewProgress += progressHandler;
            }
            return progressHandler;
        }

        private static void UnregisterForNewProgress(IProgressNotifier<double> progressNotifier,
            EventHandler<EventArgs<double>> handler)
        {
            if (progressNotifier != null)
            {
                progressNotifier.NewProgress -= handler;
            }
        }
    }
}
