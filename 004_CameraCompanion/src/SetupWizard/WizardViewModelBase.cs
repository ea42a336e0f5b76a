using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;

namespace CameraCompanion.SetupWizard
{
    /// <summary>
    /// Shows wizard pages in order and carries one configuration result through them. Moving on
    /// lets the page append its part and hands the result to the next page that is not skipped;
    /// moving on from the last page completes the wizard. Moving back passes over skipped pages.
    /// </summary>
    internal abstract class WizardViewModelBase : ViewModelBase, IWizardViewModelBase
    {
        private readonly Action cancelAction;
        private readonly ICommandManagerService commandManagerService;
        private IList<IWizardPage> pages = new List<IWizardPage>();
        private int currentIndex;

        protected WizardViewModelBase(Action cancelAction, ICommandManagerService commandManagerService)
        {
            this.cancelAction = cancelAction;
            this.commandManagerService = commandManagerService;
            ConfigurationResult = new ConfigurationResult();
            NextCommand = new RelayCommand(() => { if (CanNavigateToNext) NavigateToNextPageAsync().FailOnFaulted(); });
            PreviousCommand = new RelayCommand(() => { if (CanNavigateToPrevious) NavigateToPreviousPage(); });
            CancelCommand = new RelayCommand(() => { if (CanCancel) this.cancelAction(); });
        }

        public ConfigurationResult ConfigurationResult { get; }

        public IWizardPage CurrentWizardPage => pages.Count > 0 ? pages[currentIndex] : null;

        public ICommand NextCommand { get; }

        public ICommand PreviousCommand { get; }

        public ICommand CancelCommand { get; }

        public virtual bool CanCancel => CurrentWizardPage?.CanCancel ?? true;

        public bool CanNavigateToNext => CurrentWizardPage?.CanNavigateToNext ?? false;

        public bool CanNavigateToPrevious => !IsShowingFirstPage && (CurrentWizardPage?.CanNavigateToPrevious ?? false);

        public bool IsShowingFirstPage => currentIndex == 0;

        public bool IsShowingLastPage => currentIndex == pages.Count - 1;

        public bool IsShowingNextToLastPage => currentIndex == pages.Count - 2;

        /// <summary>
        /// Moves on from the current page; pages call it themselves when they are done.
        /// </summary>
        public async Task NavigateToNextPageAsync()
        {
            var page = CurrentWizardPage;
            if (page == null || !page.OnNavigatingToNext())
            {
                return;
            }

            page.AppendConfigurationResult(ConfigurationResult);
            var index = currentIndex;
            do
            {
                if (index == pages.Count - 1)
                {
                    await CompleteWizardAsync();
                    return;
                }

                index++;
                ShowPage(index, WizardDirection.Next);
            }
            // A page that moved on by itself while being shown has already left it.
            while (currentIndex == index && pages[index].IsSkipped);
        }

        protected abstract Task CompleteWizardAsync();

        protected void SetPages(IEnumerable<IWizardPage> wizardPages)
        {
            pages = wizardPages.ToList();
            foreach (var page in pages.OfType<INotifyPropertyChanged>())
            {
                // The shown page's own changes (its input, its work ending) refresh the navigation buttons.
                page.PropertyChanged += (sender, e) =>
                {
                    if (sender == CurrentWizardPage)
                    {
                        OnPropertiesChanged(() => CanNavigateToNext, () => CanNavigateToPrevious, () => CanCancel);
                    }
                };
            }

            if (pages.Any())
            {
                ShowPage(0, WizardDirection.Next);
            }
        }

        private void NavigateToPreviousPage()
        {
            if (!CurrentWizardPage.OnNavigatingToPrevious())
            {
                return;
            }

            var index = currentIndex;
            do
            {
                index--;
                ShowPage(index, WizardDirection.Backwards);
            }
            while (currentIndex == index && index > 0 && pages[index].IsSkipped);
        }

        private void ShowPage(int index, WizardDirection direction)
        {
            Log.Info("Wizard page {0} of {1} ({2})", index + 1, pages.Count, direction);
            currentIndex = index;
            pages[index].ApplyConfigurationResult(ConfigurationResult, direction);
            NotifyAllPropertiesChanged();
            commandManagerService.InvalidateRequerySuggested();
        }
    }
}
