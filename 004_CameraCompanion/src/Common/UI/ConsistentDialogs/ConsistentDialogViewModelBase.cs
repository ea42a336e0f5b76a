using System.Windows;
using System.Windows.Input;
using Axis.UI.Mvvm;
using Common.Help;
using Common.Settings;

namespace CameraCompanion.Common.UI.ConsistentDialogs
{
    /// <summary>
    /// Base of dialogs that open where the user last left them: position, size and window state
    /// are read from a setting when the dialog is made and written back when it closes. F1 shows
    /// the dialog's help topic.
    /// </summary>
    internal abstract class ConsistentDialogViewModelBase : DialogViewModelBase
    {
        private readonly IReadWriteSetting<WindowPropertiesSerializable> windowSettings;

        protected ConsistentDialogViewModelBase(
            IReadWriteSetting<WindowPropertiesSerializable> windowSettings,
            IHelpService helpService,
            HelpId helpId)
        {
            this.windowSettings = windowSettings;
            var properties = windowSettings.Value ?? new WindowPropertiesSerializable();
            Left = properties.Left;
            Top = properties.Top;
            Width = properties.Width;
            Height = properties.Height;
            WindowState = WindowStateConverter.ToWindowState(properties.State);
            HelpCommand = new RelayCommand(() => helpService.ShowHelp(this, helpId));
        }

        public ICommand HelpCommand { get; }

        public double Left { get => Get<double>(); set => Set(value); }

        public double Top { get => Get<double>(); set => Set(value); }

        public double Width { get => Get<double>(); set => Set(value); }

        public double Height { get => Get<double>(); set => Set(value); }

        public WindowState WindowState { get => Get<WindowState>(); set => Set(value); }

        public override void OnUnloaded()
        {
            windowSettings.Value = new WindowPropertiesSerializable
            {
                State = WindowStateConverter.ToStringFromWindowState(WindowState),
                Left = Left,
                Top = Top,
                Width = Width,
                Height = Height,
            };
            base.OnUnloaded();
        }
    }
}
