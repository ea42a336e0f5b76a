/*
 * View model for the application's main window. It restores the saved window placement and resets
 * it when it falls off the virtual screen or is too small. It switches the displayed content,
 * keeps the menu button's view model in step with that content, and saves the placement on
 * request. Closing goes through a blocking-operations check, which can cancel it. Once the main
 * window has closed, the whole application shuts down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CameraCompanion.ApplicationWindow.Menu;
using CameraCompanion.ApplicationWindow.Workspace;
using CameraCompanion.Common.UI.ConsistentDialogs;
using CameraCompanion.Configuration.Operations;
using Common.KeyboardManagement;
using Common.SystemServices;
using Common.Help;
using CameraCompanion.Sites;
using CameraCompanion.LogIn;

namespace CameraCompanion.ApplicationWindow.Private
{
    internal class MainWindowViewModel : ExtendedWindowViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// This is the tolerance, in pixels, that a restored window edge may extend past the
        /// virtual screen before the saved position is discarded.
        /// </summary>
        private const int MaxPixelsOutsideScreen = 50;
        private const int MinPixelsWindowHeight = 250;
        private const int MinPixelsWindowWidth = 350;

        private readonly IScreenParameters screenParameters;
        private readonly IOngoingBlockingOperationsService ongoingBlockingOperationsService;
        private readonly ITitleService titleService;
        private readonly IMainWindowPropertiesSetting mainWindowPropertiesSetting;

        public MainWindowViewModel(
            ITitleService titleService,
            IMainWindowPropertiesSetting mainWindowPropertiesSetting,  
            IScreenParameters screenParameters,
            ISiteService siteService,
            ISiteListSettingService siteListSettingService,
            IGlobalKeyboardService globalKeyboardService,
            IOngoingBlockingOperationsService ongoingBlockingOperationsService,
            Func<Func<HelpId>, IMenuButtonControlViewModel> menuButtonViewModelProvider)
        {
            this.titleService = titleService;
            this.mainWindowPropertiesSetting = mainWindowPropertiesSetting;
            this.screenParameters = screenParameters;
            this.ongoingBlockingOperationsService = ongoingBlockingOperationsService;

            globalKeyboardService.RegisterMainWindow(this);

            // Both lambdas read CurrentContent each time they are called, so help and sign-in
            // checks always reflect the content shown at that moment, not the content at
            // construction.
            MenuButtonControlViewModel = menuButtonViewModelProvider(() => CurrentContent.HelpId);
            MenuButtonControlViewModel.IsInSignIn = () => CurrentContent is ILogInControlViewModel;

            // The title depends on site information, so any site rename or site switch refreshes
            // every bound property.
            siteListSettingService.SiteNameChanged += (o, e) => NotifyAllPropertiesChanged();
            siteService.CurrentSiteChanged += (o, e) => NotifyAllPropertiesChanged();

            // This runs last, after all dependencies are stored, because restoring reads the
            // settings and screen parameters.
            LoadAdjustProperties();
        }

        public string Title => titleService.Title;

        public Action ShowSignInPageAction
        {
            get => MenuButtonControlViewModel.ShowSignInPageAction;
            set => MenuButtonControlViewModel.ShowSignInPageAction = value;
        }

        /// <summary>
        /// Size changes are ignored unless the window is in the Normal state, so the value kept,
        /// and later saved, is the last normal size and not the maximized one.
        /// </summary>
        public double Height
        {
            get => Get<double>();
            set
            {
                if (State == WindowState.Normal)
                {
                    Set(value);
                }
            }
        }

        public double Width
        {
            get => Get<double>();
            set
            {
                if (State == WindowState.Normal)
                {
                    Set(value);
                }
            }
        }

        public bool IsShowingWorkspaces => CurrentContent is IWorkspaceContainerControlViewModel;

        public IMenuButtonControlViewModel MenuButtonControlViewModel { get; }

        /// <summary>
        /// Setting the content also passes it to the menu view model and refreshes every property,
        /// because Title, IsShowingWorkspaces and help lookups depend on it.
        /// </summary>
        public IMainWindowContent CurrentContent
        {
            get => Get<IMainWindowContent>();
            set
            {
                Set(value);
                MenuButtonControlViewModel.CurrentContent = value;
                NotifyAllPropertiesChanged();
            }
        }

        public ICommand CloseCommand
        {
            // A new command instance is created on each read.
            get { return new RelayCommand(OnClose); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Hooking Closing lets a close from the title bar or the system be cancelled by the
            // same check that the close command uses.
            Application.Current.MainWindow.Closing += (o, e) => CloseEvent(e);

            // Closing the main window shuts down the application even if other windows are still
            // open; their titles are logged first.
            Application.Current.MainWindow.Closed += (o, e) => 
                {
                    var openWindows = new List<string>();
                    foreach (Window window in Application.Current.Windows)
                    {
                        openWindows.Add(window.Title);
                    }
                    Log.Info($"Shutdown current application. Open windows: {string.Join(", ", openWindows)}.");
                    Application.Current.Shutdown();
                };
        }

        public void SaveMainWindowProperties()
        {
            Log.Info("Saving the main window properties of the main window.");
            // The window state is stored as a string made by WindowStateConverter, and
            // LoadAdjustProperties turns it back into a state.
            mainWindowPropertiesSetting.Value = new WindowPropertiesSerializable
            {
                State = WindowStateConverter.ToStringFromWindowState(State),
                Height = Height,
                Width = Width,
                Left = Left,
                Top = Top
            };

            Log.Info("Done saving window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}",
                mainWindowPropertiesSetting.Value.State, mainWindowPropertiesSetting.Value.Height,
                mainWindowPropertiesSetting.Value.Width, mainWindowPropertiesSetting.Value.Left,
                mainWindowPropertiesSetting.Value.Top);
        }

        protected override void ShowHelp()
        {
            MenuButtonControlViewModel.ShowHelpCommand.Execute(null);
        }

        private void LoadAdjustProperties()
        {
            Log.Info("Loading window properties, State:{0}, Height:{1}, Width:{2}, Left:{3}, Top:{4}",
                mainWindowPropertiesSetting.Value.State, mainWindowPropertiesSetting.Value.Height,
                mainWindowPropertiesSetting.Value.Width, mainWindowPropertiesSetting.Value.Left,
                mainWindowPropertiesSetting.Value.Top);
            Top = mainWindowPropertiesSetting.Value.Top;
            Left = mainWindowPropertiesSetting.Value.Left;
            // Height and Width go through the state-guarded setters above, so they are stored only
            // if State is already Normal at this point.
            Height = mainWindowPropertiesSetting.Value.Height;
            Width = mainWindowPropertiesSetting.Value.Width;

            // If either check fails, all four values are set to NaN, which WPF treats as unset, so
            // the window falls back to its default placement and size.
            if (CheckIfPositionsShouldRestore() || CheckIfSizeShouldRestore())
            {
                Log.Info("Resetting window position");
                Left = double.NaN;
                Top = double.NaN;
                Height = double.NaN;
                Width = double.NaN;
            }

            var state = WindowStateConverter.ToWindowState(mainWindowPropertiesSetting.Value.State);
            // Any saved state except Maximized, including Minimized, restores as Normal, so the
            // window never starts minimized.
            State = state == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        private bool CheckIfSizeShouldRestore()
        {
            // Comparisons with NaN are false, so a NaN size never triggers a reset on its own; for
            // example, 200 by 400 resets because 200 < 250.
            if (Height < MinPixelsWindowHeight || Width < MinPixelsWindowWidth)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each edge is checked against the virtual screen, which spans all monitors. Example:
        /// screen left 0 and width 1920; a window at Left 1800 with Width 200 ends at 2000, which
        /// is 80 &gt; 50 px past the edge, so it resets. A window at Left -40 is only 40 px out and
        /// is kept.
        /// </summary>
        private bool CheckIfPositionsShouldRestore()
        {
            if (Left < screenParameters.VirtualScreenLeft &&
                Math.Abs(Left - screenParameters.VirtualScreenLeft) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            double screenRight = screenParameters.VirtualScreenLeft + screenParameters.VirtualScreenWidth;
            double windowRight = Left + Width;
            if (windowRight > screenRight && Math.Abs(windowRight - screenRight) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            if (Top < screenParameters.VirtualScreenTop &&
                Math.Abs(Top - screenParameters.VirtualScreenTop) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            double screenBottom = screenParameters.VirtualScreenTop + screenParameters.VirtualScreenHeight;
            double windowBottom = Top + Height;
            if (windowBottom > screenBottom && Math.Abs(windowBottom - screenBottom) > MaxPixelsOutsideScreen)
            {
                return true;
            }

            return false;
        }

        private void OnClose()
        {
            Log.Info($"ControlEvent - OnClose.");
            
            // A true result means blocking operations are still running, so the close is
            // abandoned.
            if (ongoingBlockingOperationsService.ShowOngoingBlockingOperationsDialog())
            {
                return;
            }

            base.CloseCommand.Execute(null);
        }

        private void CloseEvent(CancelEventArgs cancelEventArgs)
        {
            Log.Info($"Close event recieved.");
            
            if (ongoingBlockingOperationsService.ShowOngoingBlockingOperationsDialog())
            {
                Log.Info($"Close event cancelled.");
                // Cancelling here keeps the window open when blocking operations are still
                // running.
                cancelEventArgs.Cancel = true;
            }
        }
    }
}
